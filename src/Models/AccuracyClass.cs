/*
 * Pairs a platform precision format with the text shown for it.
 */
using Bentley.DgnPlatformNET;

namespace RalraLin.Models
{
    public class AccuracyClass
    {
        public PrecisionFormat Format { get; set; }
        public string FormatDisplay { get; set; }
    }
}
