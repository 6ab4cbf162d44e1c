/*
 * Builds a pipe mesh from a list of positions and diameter lists, using the MeshModelImplementor
 * update path. Each interface setter stores its value through SetValue, and UpdateGeometry then
 * regenerates the whole mesh with MeshGeometryBuilder.AddPipes and copies its buffers into a new
 * WPF MeshGeometry3D.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using OBBEBEX.One.Geometry;
using Point3D = OBBEBEX.One.Geometry.Point3D;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public class PipeSetModelImplementor : MeshModelImplementor, IPipeSetModelImplementor
    {
        int divisions;
        IList<double> innerDiameters;
        IList<double> outerDiameters;
        IList<Point3D> positions;
        IList<double> textureCoordinates;

        public PipeSetModelImplementor(Dispatcher dispatcher)
            : base(dispatcher)
        {
            // The defaults are assigned to the fields directly, so no update runs and no mesh
            // exists until a setter triggers one.
            divisions = 36;
            outerDiameters = new[] { 1.0 };
            innerDiameters = new[] { 0.8 };
        }

        /// <summary>
        /// Reachable only through IPipeSetModelImplementor. Lists are compared by reference, so
        /// passing back the same list after changing its contents counts as no change.
        /// </summary>
        int IPipeSetModelImplementor.Divisions { set { SetValue(ref divisions, value); } }
        IList<double> IPipeSetModelImplementor.InnerDiameters { set { SetValue(ref innerDiameters, value); } }
        IList<double> IPipeSetModelImplementor.OuterDiameters { set { SetValue(ref outerDiameters, value); } }
        IList<Point3D> IPipeSetModelImplementor.Positions { set { SetValue(ref positions, value); } }
        IList<double> IPipeSetModelImplementor.TextureCoordinates { set { SetValue(ref textureCoordinates, value); } }

        protected override void UpdateGeometry(GeometryModel3D target)
        {
            // Nothing is drawn when there are no positions, no outer diameters, or zero divisions.
            // Inner diameters and texture coordinates can be null and are passed on unchecked.
            if (positions == null || positions.Count == 0 || outerDiameters == null || outerDiameters.Count == 0 || divisions == 0)
            {
                target.Geometry = null;
                return;
            }

            var builder = new MeshGeometryBuilder(isAabbEnabled: true, isMeshTypeInformationEnabled: true);
            builder.AddPipes(positions, textureCoordinates, outerDiameters, innerDiameters, divisions);

            var mesh = new MeshGeometry3D
            {
                Positions = builder.Positions.ToMedia3D(),
                TextureCoordinates = builder.TextureCoordinates.ToMedia3D(),
                Normals = builder.Normals.ToMedia3D(),
                TriangleIndices = new Int32Collection(builder.TriangleIndices)
            };
            // The previous mesh is replaced as a whole on every update.
            target.Geometry = mesh;
        }
    }
}
