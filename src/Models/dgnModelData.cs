namespace RalraLin.Models
{
    /// <summary>
    /// One model's name, resolution, storage unit and GCS name, as shown in the model details.
    /// </summary>
    public class dgnModelData
    {
        #region Properties
        public string ModelName { get; set; }
        public double Resolution { get; set; }
        public string StorageUnit { get; set; }
        public string GCSName { get; set; } = "No GCS";
        #endregion
    }
}
