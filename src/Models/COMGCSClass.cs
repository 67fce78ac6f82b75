/*
 * Holds a model's coordinate system as both interop and .NET objects, with the name defaulting to
 * "No GCS".
 */
namespace RalraLin.Models
{
    public class COMGCSClass
    {
        public Bentley.Interop.MicroStationDGN.GeographicCoordinateSystem GCS { get; set; }
        public Bentley.GeoCoordinatesNET.DgnGCS dgnGCS { get; set; }
        public string GCSName { get; set; } = "No GCS";
        public string ModelName { get; set; } = "";
    }
}
