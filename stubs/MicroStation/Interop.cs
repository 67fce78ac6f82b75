// Stand-in for MicroStation: the COM interface of Bentley.Interop.MicroStationDGN, over the
// stand-in's design files. Views are kept in memory only: there is no screen to draw on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bentley.DgnPlatformNET;
using Bentley.GeoCoordinatesNET;
using Bentley.MstnPlatformNET;

namespace Bentley.Interop.MicroStationDGN
{
    public class Application
    {
        public DesignFile ActiveDesignFile
        {
            // Each access builds a new DesignFile with fresh Views, so a view setting such as
            // DisplaysAcsTriad made through one access is gone at the next. In MicroStation, by
            // contrast, the active design file's views keep their settings for the session.
            get { return new DesignFile(Session.Instance.GetActiveDgnFile()); }
        }

        public DesignFile OpenDesignFileForProgram(string fileName, bool readOnly)
        {
            DgnFile file = DgnFile.Create(DgnDocument.CreateForLocalFile(fileName), readOnly ? DgnFileOpenMode.ReadOnly : DgnFileOpenMode.ReadWrite).DgnFile;
            StatusInt status;
            file.LoadDgnFile(out status);
            if (status != StatusInt.Success)
                throw new IOException("Cannot open " + fileName);
            return new DesignFile(file);
        }

        /// <summary>
        /// The host's own settings; the stand-in has none to save.
        /// </summary>
        public void SaveSettings()
        {
        }
    }

    public class DesignFile
    {
        private readonly DgnFile m_file;

        internal DesignFile(DgnFile file)
        {
            m_file = file;
            Views = new Views();
        }

        public string Path
        {
            get { return System.IO.Path.GetDirectoryName(m_file.GetFileName()); }
        }

        public string Name
        {
            get { return System.IO.Path.GetFileName(m_file.GetFileName()); }
        }

        public Models Models
        {
            get
            {
                StatusInt status;
                return new Models(m_file.GetModelIndexCollection().Select(x => new ModelReference(m_file.LoadRootModelById(out status, x.Id))));
            }
        }

        public Views Views { get; }

        public void Save()
        {
            m_file.ProcessChanges(DgnSaveReason.ElementModified);
        }

        public void Close()
        {
            m_file.Release();
        }
    }

    public class Models : IEnumerable<ModelReference>
    {
        private readonly List<ModelReference> m_models;

        internal Models(IEnumerable<ModelReference> models)
        {
            m_models = models.ToList();
        }

        public ModelReference this[string name]
        {
            get { return m_models.First(x => x.Name == name); }
        }

        public IEnumerator<ModelReference> GetEnumerator()
        {
            return m_models.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ModelReference
    {
        private readonly DgnModel m_model;

        internal ModelReference(DgnModel model)
        {
            m_model = model;
        }

        public string Name
        {
            get { return m_model.ModelName; }
        }

        public bool IsReadOnly
        {
            get { return m_model.File.IsReadOnly; }
        }

        public GeographicCoordinateSystem GetGCS(bool primary)
        {
            DgnGCS gcs = DgnGCS.FromModel(m_model, primary);
            return gcs == null ? null : new GeographicCoordinateSystem() { Name = gcs.Name };
        }

        public void DeleteGCS(bool primary)
        {
            m_model.GCSName = "";
        }

        public void Activate()
        {
            Session.Instance.ActivateModel(m_model);
        }
    }

    public class GeographicCoordinateSystem
    {
        public string Name { get; internal set; }
    }

    /// <summary>
    /// The eight views of a design file; the first one is open.
    /// </summary>
    public class Views : IEnumerable<View>
    {
        private readonly List<View> m_views = Enumerable.Range(1, 8).Select(x => new View() { Index = x, IsOpen = x == 1 }).ToList();

        public IEnumerator<View> GetEnumerator()
        {
            return m_views.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class View
    {
        public int Index { get; internal set; }
        public bool IsOpen { get; internal set; }
        public bool DisplaysAcsTriad { get; set; }

        /// <summary>
        /// Fitting changes only what a view shows; the stand-in draws nothing.
        /// </summary>
        public void Fit(bool includeAllModels)
        {
        }
    }
}
