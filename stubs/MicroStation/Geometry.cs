// Stand-in for MicroStation: the one transform of Bentley.GeometryNET that the add-in uses, a
// uniform scale about the origin.
using System.Linq;

namespace Bentley.GeometryNET
{
    public struct DTransform3d
    {
        private double m_scale;

        public static DTransform3d Scale(double scale)
        {
            return new DTransform3d() { m_scale = scale };
        }

        internal double[] Multiply(double[] point)
        {
            double scale = m_scale;
            return point.Select(x => x * scale).ToArray();
        }
    }
}
