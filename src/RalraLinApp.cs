using System;

namespace RalraLin
{
    /// <summary>
    /// The add-in the host creates; its keyin table is the embedded resource named below.
    /// </summary>
    [Bentley.MstnPlatformNET.AddIn(KeyinTree = "RalraLin.commands.xml")]
    internal sealed class RalraLinApp : Bentley.MstnPlatformNET.AddIn
    {
        #region Private Fields
        private static RalraLinApp s_App = null;
        #endregion Private Fields

        #region Constructors
        /// <summary>
        /// Called by the host when it loads the add-in.
        /// </summary>
        private RalraLinApp(IntPtr mdlDesc) : base(mdlDesc)
        {
            s_App = this;
        }
        #endregion Constructors

        #region Properties
        public static RalraLinApp Instance
        {
            get
            {
                return s_App;
            }
        }
        #endregion Properties

        #region Protected Methods
        protected override int Run(string[] commandLine)
        {
            return 0;
        }
        #endregion Protected Methods
    }
}
