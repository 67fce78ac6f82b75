/*
 * Holds a platform unit definition along with its singular and plural names. Every property starts
 * unset.
 */
using Bentley.DgnPlatformNET;


namespace RalraLin.Models
{
    public class UnitClass
    {
        #region Constructors
        public UnitClass()
        {

        }
        #endregion

        #region Properties
        public UnitDefinition unitDef { get; set; }
        public string unitNameSingular { get; set; }
        public string unitNamePlural { get; set; }
        #endregion
    }
}
