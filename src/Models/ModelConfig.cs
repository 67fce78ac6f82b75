/*
 * Plain settable properties for a model configuration: resolution, storage unit name, a model
 * count and a display string. The constructor sets nothing.
 */
namespace RalraLin.Models
{
    /// <summary>
    /// Configuration for a model
    /// </summary>
    public class ModelConfig
    {
        #region Constructors
        public ModelConfig()
        {

        }
        #endregion

        #region Properties
        public double Resolution { get; set; }
        public string StorageUnitName { get; set; }
        public int ModelCount { get; set; }
        public string DisplayString { get; set; }
        #endregion
    }
}
