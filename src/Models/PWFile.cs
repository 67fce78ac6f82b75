namespace RalraLin.Models
{
    /// <summary>
    /// Folder and file IDs of a ProjectWise document.
    /// </summary>
    public class PWFile
    {
        #region Constructors
        public PWFile()
        {

        }
        #endregion

        #region Properties
        /// <summary>
        /// Identifies a document by its folder and file IDs.
        /// </summary>
        public int FolderID { get; set; }
        public int FileID { get; set; }
        #endregion
    }
}
