namespace RalraLin
{
    /// <summary>
    /// Version information of this assembly, shown in the window title.
    /// </summary>
    public class AssemblyInfo
    {
        #region Properties
        public string AssemblyVersion
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }
        #endregion Properties
    }
}
