// Stand-in for MicroStation: models and graphic elements of Bentley.DgnPlatformNET. A model
// holds its unit settings, its GCS name and its elements, each element a single point.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bentley.DgnPlatformNET
{
    public enum DgnModelSections
    {
        All
    }

    public class DgnModelRef
    {
    }

    public class DgnModel : DgnModelRef
    {
        private ModelInfo m_info;

        internal DgnModel(DgnFile file, int id, string name, ModelInfo info)
        {
            File = file;
            Id = id;
            ModelName = name;
            m_info = info;
        }

        internal DgnFile File { get; }
        internal int Id { get; }
        internal bool IsLoaded { get; set; }
        internal string GCSName { get; set; }
        internal List<double[]> Points { get; } = new List<double[]>();

        public string ModelName { get; }

        public ModelInfo GetModelInfo()
        {
            return m_info.Copy();
        }

        public void SetModelInfo(ModelInfo info)
        {
            m_info = info.Copy();
        }

        /// <summary>
        /// Writes the file, and with it this model's settings, to disk.
        /// </summary>
        public StatusInt SaveModelSettings()
        {
            return File.ProcessChanges(DgnSaveReason.ElementModified);
        }

        /// <summary>
        /// The stand-in reads a model's elements together with the model, so nothing is left to fill.
        /// </summary>
        public void FillSections(DgnModelSections sections)
        {
        }

        public ModelElementsCollection GetGraphicElements()
        {
            ModelElementsCollection elements = new ModelElementsCollection();
            elements.AddRange(Points.Select((p, i) => new Element(this, i + 1, p)));
            return elements;
        }

        public Element FindElementById(long elementId)
        {
            return elementId < 1 || elementId > Points.Count ? null : new Element(this, elementId, Points[(int)elementId - 1]);
        }

        /// <summary>
        /// There is no native model behind the stand-in's models.
        /// </summary>
        public IntPtr GetNative()
        {
            return IntPtr.Zero;
        }
    }

    public class ModelElementsCollection : List<Element>
    {
    }

    /// <summary>
    /// A copy of one element of a model; ReplaceInModel writes it back.
    /// </summary>
    public class Element : IDisposable
    {
        private readonly DgnModel m_model;
        private double[] m_point;

        internal Element(DgnModel model, long elementId, double[] point)
        {
            m_model = model;
            ElementId = elementId;
            m_point = point;
        }

        public long ElementId { get; }

        public void ApplyTransform(TransformInfo info)
        {
            m_point = info.Transform.Multiply(m_point);
        }

        public void ReplaceInModel(Element original)
        {
            m_model.Points[(int)original.ElementId - 1] = m_point;
        }

        public void Dispose()
        {
        }
    }

    public class TransformInfo
    {
        internal readonly Bentley.GeometryNET.DTransform3d Transform;

        public TransformInfo(Bentley.GeometryNET.DTransform3d transform)
        {
            Transform = transform;
        }
    }
}
