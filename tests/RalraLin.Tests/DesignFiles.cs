using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bentley.DgnPlatformNET;
using Xunit;

// The stand-in's session is one per process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalraLin.Tests
{
    /// <summary>
    /// Writes design files for the tests and reads them back from disk.
    /// </summary>
    internal static class DesignFiles
    {
        /// <summary>
        /// A model line in meters at 1000 per meter, a solid extent of 1 km and one element.
        /// </summary>
        public static string MetricModel(string name, string gcs = "")
        {
            return name + "|Meters|1000|Meters|m|Millimeters|mm|MUSU|DecimalThreePlaces|1000000|" + gcs + "|1000,2000,0";
        }

        public static string Write(string folder, string fileName, params string[] models)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, fileName);
            File.WriteAllLines(path, models);
            return path;
        }

        public static string NewFolder()
        {
            return Directory.CreateTempSubdirectory("ralralin").FullName;
        }

        /// <summary>
        /// Writes a design file in a new folder and makes it the active file.
        /// </summary>
        public static string OpenActive(params string[] models)
        {
            string path = Write(NewFolder(), "active.dgn", models);
            Assert.Equal(StatusInt.Success, Bentley.MstnPlatformNET.Session.Instance.NewDesignFile(path));
            return path;
        }

        public static List<DgnModel> ReadBack(string path)
        {
            DgnFile file = DgnFile.Create(DgnDocument.CreateForLocalFile(path), DgnFileOpenMode.ReadOnly).DgnFile;
            file.LoadDgnFile(out StatusInt status);
            Assert.Equal(StatusInt.Success, status);
            return file.GetModelIndexCollection().Select(x => file.LoadRootModelById(out status, x.Id)).ToList();
        }
    }
}
