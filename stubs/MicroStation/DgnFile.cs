// Stand-in for MicroStation: design files of Bentley.DgnPlatformNET. A design file is a text
// file with one model per line (the README gives the format); loading reads it and saving
// writes it back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Bentley.DgnPlatformNET
{
    public enum StatusInt
    {
        Success,
        Error
    }

    public enum DgnFileOpenMode
    {
        ReadOnly,
        ReadWrite
    }

    public enum DgnSaveReason
    {
        ElementModified
    }

    public class DgnDocument
    {
        internal string FileName;

        public static DgnDocument CreateForLocalFile(string fileName)
        {
            return new DgnDocument() { FileName = Path.GetFullPath(fileName) };
        }
    }

    public class DgnFileOwner : IDisposable
    {
        public DgnFile DgnFile { get; internal set; }

        public void Dispose()
        {
        }
    }

    public class ModelIndex
    {
        public int Id { get; internal set; }
    }

    public class DgnFile
    {
        private readonly string m_fileName;
        private readonly DgnFileOpenMode m_openMode;
        private List<DgnModel> m_models = new List<DgnModel>();

        internal DgnFile(string fileName, DgnFileOpenMode openMode)
        {
            m_fileName = fileName;
            m_openMode = openMode;
        }

        public bool IsLoaded { get; private set; }
        public bool IsOpen { get; private set; }

        public bool IsReadOnly
        {
            get { return m_openMode == DgnFileOpenMode.ReadOnly || new FileInfo(m_fileName).IsReadOnly; }
        }

        public static DgnFileOwner Create(DgnDocument document, DgnFileOpenMode openMode)
        {
            return new DgnFileOwner() { DgnFile = new DgnFile(document.FileName, openMode) };
        }

        public string GetFileName()
        {
            return m_fileName;
        }

        /// <summary>
        /// Reads every model of the file; none of them counts as loaded until LoadRootModelById.
        /// </summary>
        public void LoadDgnFile(out StatusInt status)
        {
            try
            {
                // This stub parses the file as text, one model per non-blank line, while
                // MicroStation reads the binary DGN format. Any malformed line fails the whole
                // load with StatusInt.Error.
                m_models = File.ReadAllLines(m_fileName).Where(x => x.Trim() != "").Select((x, i) => ParseModel(x, i)).ToList();
                IsLoaded = true;
                IsOpen = true;
                status = StatusInt.Success;
            }
            catch (Exception)
            {
                status = StatusInt.Error;
            }
        }

        public void Release()
        {
            IsLoaded = false;
            IsOpen = false;
            m_models = new List<DgnModel>();
        }

        public IEnumerable<ModelIndex> GetModelIndexCollection()
        {
            return m_models.Select(x => new ModelIndex() { Id = x.Id }).ToList();
        }

        public IEnumerable<DgnModel> GetLoadedModelsCollection()
        {
            return m_models.Where(x => x.IsLoaded).ToList();
        }

        public DgnModel LoadRootModelById(out StatusInt status, int modelId)
        {
            DgnModel model = m_models.FirstOrDefault(x => x.Id == modelId);
            status = model == null ? StatusInt.Error : StatusInt.Success;
            if (model != null)
                model.IsLoaded = true;
            return model;
        }

        /// <summary>
        /// Writes every model of the file back to disk.
        /// </summary>
        public StatusInt ProcessChanges(DgnSaveReason reason)
        {
            if (!IsOpen || IsReadOnly)
                return StatusInt.Error;
            File.WriteAllLines(m_fileName, m_models.Select(FormatModel));
            return StatusInt.Success;
        }

        // name|storage unit|UORs per storage unit|master unit|label|sub unit|label|unit display|accuracy|solid extent|GCS|points
        private DgnModel ParseModel(string line, int id)
        {
            string[] fields = line.Split('|');
            if (fields.Length != 12)
                throw new FormatException("A model line has 12 fields: " + line);
            ModelInfo info = new ModelInfo();
            info.SetStorageUnit(UnitDefinition.FromName(fields[1], ""), Number(fields[2]));
            info.SetWorkingUnits(UnitDefinition.FromName(fields[3], fields[4]), UnitDefinition.FromName(fields[5], fields[6]));
            info.LinearUnitMode = (DgnUnitFormat)Enum.Parse(typeof(DgnUnitFormat), fields[7]);
            info.LinearPrecision = (PrecisionFormat)Enum.Parse(typeof(PrecisionFormat), fields[8]);
            info.SolidExtent = Number(fields[9]);
            DgnModel model = new DgnModel(this, id, fields[0], info) { GCSName = fields[10] };
            foreach (string point in fields[11].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                model.Points.Add(point.Split(',').Select(Number).ToArray());
            return model;
        }

        private static string FormatModel(DgnModel model)
        {
            ModelInfo info = model.GetModelInfo();
            return string.Join("|", model.ModelName,
                info.StorageUnit.GetName(false, true), Text(info.UorPerStorage),
                info.MasterUnit.GetName(false, true), info.MasterUnit.Label,
                info.SubUnit.GetName(false, true), info.SubUnit.Label,
                info.LinearUnitMode, info.LinearPrecision, Text(info.SolidExtent), model.GCSName,
                string.Join(";", model.Points.Select(p => string.Join(",", p.Select(Text)))));
        }

        private static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        private static string Text(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
