// The WPF implementors of mesh, line and point geometries, used by MeshGeometryModelImplementor,
// LineModelImplementor and PointModelImplementor.
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Point3D = OBBEBEX.One.Geometry.Point3D;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    /// <summary>A triangle mesh as a WPF MeshGeometry3D.</summary>
    public class GeometryImplementor : Implementor, IMeshGeometryImplementor
    {
        public GeometryImplementor(Dispatcher dispatcher)
            : base(dispatcher)
        {
            MeshGeometry3D = Invoke(() => new MeshGeometry3D());
        }

        public MeshGeometry3D MeshGeometry3D { get; }

        public IVertexCollectionImplementor Vertices
        {
            set
            {
                var vertices = (VertexCollectionImplementor)value;
                Invoke(() =>
                {
                    MeshGeometry3D.Positions = vertices?.positions;
                    MeshGeometry3D.Normals = vertices?.normals;
                    MeshGeometry3D.TextureCoordinates = vertices?.textureCoordinates;
                });
            }
        }

        public IList<int> TriangleIndices
        {
            set { Invoke(() => MeshGeometry3D.TriangleIndices = value == null ? null : new System.Windows.Media.Int32Collection(value)); }
        }
    }

    /// <summary>Positions as WPF points, kept for the visual that draws them.</summary>
    public abstract class PositionsImplementor : Implementor
    {
        private Point3DCollection points = new Point3DCollection();

        protected PositionsImplementor(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        public IList<Point3D> Positions
        {
            set { points = value.ToMedia3D(); }
        }

        public Point3DCollection GetPoints() => points;
    }

    /// <summary>Line segments as WPF positions, two a segment.</summary>
    public class LineGeometryImplementor : PositionsImplementor, ILineGeometryImplementor
    {
        public LineGeometryImplementor(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }
    }

    /// <summary>Points as WPF positions.</summary>
    public class PointGeometryImplementor : PositionsImplementor, IPointGeometryImplementor
    {
        public PointGeometryImplementor(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }
    }
}
