// Stand-in for MicroStation: the host's session, add-in base class, configuration variables,
// window docking and COM entry point, with only the members that the add-in calls.
using System;
using System.Linq;
using Bentley.DgnPlatformNET;

namespace Bentley.DgnPlatformNET
{
    /// <summary>
    /// The host's configuration variables; the stand-in reads them from the environment.
    /// </summary>
    public static class ConfigurationManager
    {
        public static bool IsVariableDefined(string name)
        {
            return Environment.GetEnvironmentVariable(name) != null;
        }

        public static string GetVariable(string name)
        {
            return Environment.GetEnvironmentVariable(name);
        }
    }
}

namespace Bentley.MstnPlatformNET
{
    /// <summary>
    /// The active design file and model of this process.
    /// </summary>
    public class Session
    {
        private DgnFile m_activeFile;
        private DgnModel m_activeModel;

        public static Session Instance { get; } = new Session();

        public DgnFile GetActiveDgnFile()
        {
            return m_activeFile;
        }

        public DgnModel GetActiveDgnModel()
        {
            return m_activeModel;
        }

        public DgnModelRef GetActiveDgnModelRef()
        {
            return m_activeModel;
        }

        /// <summary>
        /// Makes the file the active one and loads its first model; on failure the active file
        /// stays as it was.
        /// </summary>
        public StatusInt NewDesignFile(string fileName)
        {
            DgnFile file = DgnFile.Create(DgnDocument.CreateForLocalFile(fileName), DgnFileOpenMode.ReadWrite).DgnFile;
            StatusInt status;
            file.LoadDgnFile(out status);
            ModelIndex first = status == StatusInt.Success ? file.GetModelIndexCollection().FirstOrDefault() : null;
            if (first == null)
                return StatusInt.Error;
            m_activeFile = file;
            m_activeModel = file.LoadRootModelById(out status, first.Id);
            return StatusInt.Success;
        }

        internal void ActivateModel(DgnModel model)
        {
            m_activeModel = model;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAttribute : Attribute
    {
        /// <summary>
        /// Name of the embedded resource that holds the add-in's keyin table.
        /// </summary>
        public string KeyinTree { get; set; }
    }

    /// <summary>
    /// Base of the add-in class that the host creates through its (IntPtr) constructor and then
    /// starts through Run.
    /// </summary>
    public abstract class AddIn
    {
        protected AddIn(IntPtr mdlDesc)
        {
        }

        protected abstract int Run(string[] commandLine);
    }
}

namespace Bentley.MstnPlatformNET.WPF
{
    /// <summary>
    /// Docks a WPF window into the host. The stand-in has no host window to dock into, so the
    /// window stays a window of its own.
    /// </summary>
    public class WPFInteropHelper : IDisposable
    {
        public WPFInteropHelper(System.Windows.Window window)
        {
        }

        public void Attach(AddIn addIn, bool closeOnExit, string windowKey)
        {
        }

        public void Detach()
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace Bentley.MstnPlatformNET.InteropServices
{
    public static class Utilities
    {
        public static Bentley.Interop.MicroStationDGN.Application ComApp { get; } = new Bentley.Interop.MicroStationDGN.Application();
    }
}
