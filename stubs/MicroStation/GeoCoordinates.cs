// Stand-in for MicroStation: coordinate systems of Bentley.GeoCoordinatesNET and the host's GCS
// picker. A coordinate system is known by its name alone; nothing is reprojected.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bentley.DgnPlatformNET;

namespace Bentley.GeoCoordinatesNET
{
    public class DgnGCS
    {
        // The host's table of coordinate systems; a peer is a position in it, counted from 1.
        private static readonly List<string> s_peers = new List<string>();

        internal DgnGCS(string name)
        {
            lock (s_peers)
            {
                if (!s_peers.Contains(name))
                    s_peers.Add(name);
                Peer = (IntPtr)(s_peers.IndexOf(name) + 1);
            }
            Name = name;
        }

        public DgnGCS(IntPtr peer)
        {
            lock (s_peers)
                Name = s_peers[(int)peer - 1];
            Peer = peer;
        }

        public string Name { get; }
        public IntPtr Peer { get; }

        /// <summary>
        /// The model's coordinate system, or null when it has none.
        /// </summary>
        public static DgnGCS FromModel(DgnModelRef model, bool primary)
        {
            string name = ((DgnModel)model).GCSName;
            return name == "" ? null : new DgnGCS(name);
        }

        public void ToModel(DgnModel model, bool arg2, bool arg3, bool reprojectData, bool arg5)
        {
            model.GCSName = Name;
        }
    }

    /// <summary>
    /// The host's GCS picker. It selects the first coordinate system named in the favourites file
    /// (one name a line), else keeps the one it was opened with.
    /// </summary>
    public class BaseSelectorForm
    {
        private readonly string m_favouritesPath;

        public BaseSelectorForm(string title, DgnGCS gcs, string favouritesPath)
        {
            SelectedGCS = gcs;
            m_favouritesPath = favouritesPath;
        }

        public DgnGCS SelectedGCS { get; private set; }

        public void ShowDialog()
        {
            if (!File.Exists(m_favouritesPath))
                return;
            string first = File.ReadLines(m_favouritesPath).Select(x => x.Trim()).FirstOrDefault(x => x != "");
            if (first != null)
                SelectedGCS = new DgnGCS(first);
        }
    }
}
