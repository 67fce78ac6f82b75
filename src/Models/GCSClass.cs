/*
 * Wraps a .NET coordinate system object with a name that defaults to "No GCS".
 */
namespace RalraLin.Models
{
    public class GCSClass
    {
        public Bentley.GeoCoordinatesNET.DgnGCS GCS { get; set; }
        public string GCSName { get; set; } = "No GCS";
    }
}
