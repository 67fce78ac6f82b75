/*
 * Pairs a platform unit display format with its display text.
 */
using Bentley.DgnPlatformNET;

namespace RalraLin.Models
{
    public class UnitFormatClass
    {
        public DgnUnitFormat Format { get; set; }
        public string FormatDisplay { get; set; }
    }
}
