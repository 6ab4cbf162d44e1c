// Builds the triangles of extruded sections and of pipes, for ExtrusionSetModelImplementor and
// PipeSetModelImplementor. Normals are left to WPF, which computes them from the triangles when none
// are given.
using Point = OBBEBEX.One.Geometry.Point;
using Point3D = OBBEBEX.One.Geometry.Point3D;
using Vector3D = OBBEBEX.One.Geometry.Vector3D;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public class MeshGeometryBuilder
    {
        private readonly bool generateTextureCoordinates;

        /// <param name="calculateNormals">Kept for the callers; WPF computes the normals.</param>
        /// <param name="isAabbEnabled">Kept for the callers; WPF keeps the bounds.</param>
        /// <param name="isMeshTypeInformationEnabled">Kept for the callers.</param>
        public MeshGeometryBuilder(bool calculateNormals = true, bool generateTextureCoordinates = true, bool isAabbEnabled = false, bool isMeshTypeInformationEnabled = false)
        {
            this.generateTextureCoordinates = generateTextureCoordinates;
        }

        public List<Point3D> Positions { get; } = new List<Point3D>();
        public List<Point> TextureCoordinates { get; } = new List<Point>();
        public List<Vector3D> Normals { get; } = new List<Vector3D>();
        public List<int> TriangleIndices { get; } = new List<int>();

        /// <summary>
        /// Sweeps the section along each segment (positions 2i and 2i+1, section y along up vector i):
        /// a quad for each section edge (index pairs) and the cap triangles at both ends.
        /// </summary>
        public void AddExtrudedSegments(IList<Point3D> positions, IList<Vector3D> upVectors, IList<double> textureCoordinates, IList<Point> section, IList<int> edgeIndices, IList<int> capIndices)
        {
            for (int i = 0; i + 1 < positions.Count; i += 2)
            {
                var p0 = positions[i];
                var p1 = positions[i + 1];
                var direction = (p1 - p0).Normalized();
                var up = upVectors[i / 2].Normalized();
                var right = Vector3D.CrossProduct(up, direction).Normalized();
                up = Vector3D.CrossProduct(direction, right);
                Point3D At(Point3D origin, Point s) => origin + right * s.X + up * s.Y;
                double t0 = textureCoordinates?.Count > i ? textureCoordinates[i] : 0;
                double t1 = textureCoordinates?.Count > i + 1 ? textureCoordinates[i + 1] : 1;

                for (int e = 0; e + 1 < edgeIndices.Count; e += 2)
                {
                    var a = section[edgeIndices[e]];
                    var b = section[edgeIndices[e + 1]];
                    AddQuad(At(p0, a), At(p0, b), At(p1, b), At(p1, a), t0, t1);
                }

                if (capIndices != null && capIndices.Count > 0)
                {
                    foreach (var (origin, t, flip) in new[] { (p0, t0, true), (p1, t1, false) })
                    {
                        int start = Positions.Count;
                        foreach (var s in section)
                        {
                            AddVertex(At(origin, s), t);
                        }
                        for (int c = 0; c + 2 < capIndices.Count; c += 3)
                        {
                            TriangleIndices.Add(start + capIndices[c]);
                            TriangleIndices.Add(start + capIndices[flip ? c + 2 : c + 1]);
                            TriangleIndices.Add(start + capIndices[flip ? c + 1 : c + 2]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A tube for each segment (positions 2i and 2i+1) with the outer and inner diameters of that
        /// segment (the last one repeats), closed by rings at both ends; no inner wall where the inner
        /// diameter is 0.
        /// </summary>
        public void AddPipes(IList<Point3D> positions, IList<double> textureCoordinates, IList<double> outerDiameters, IList<double> innerDiameters, int divisions)
        {
            for (int i = 0; i + 1 < positions.Count; i += 2)
            {
                var p0 = positions[i];
                var p1 = positions[i + 1];
                var direction = (p1 - p0).Normalized();
                var any = Math.Abs(direction.Z) < 0.9 ? Vector3D.UnitZ : Vector3D.UnitX;
                var u = Vector3D.CrossProduct(direction, any).Normalized();
                var v = Vector3D.CrossProduct(direction, u);
                int segment = i / 2;
                double outer = outerDiameters[Math.Min(segment, outerDiameters.Count - 1)] / 2;
                double inner = innerDiameters == null || innerDiameters.Count == 0 ? 0 : innerDiameters[Math.Min(segment, innerDiameters.Count - 1)] / 2;
                double t0 = textureCoordinates?.Count > i ? textureCoordinates[i] : 0;
                double t1 = textureCoordinates?.Count > i + 1 ? textureCoordinates[i + 1] : 1;

                for (int d = 0; d < divisions; d++)
                {
                    double a0 = 2 * Math.PI * d / divisions, a1 = 2 * Math.PI * (d + 1) / divisions;
                    var r0 = u * Math.Cos(a0) + v * Math.Sin(a0);
                    var r1 = u * Math.Cos(a1) + v * Math.Sin(a1);
                    AddQuad(p0 + r0 * outer, p0 + r1 * outer, p1 + r1 * outer, p1 + r0 * outer, t0, t1);
                    if (inner > 0)
                    {
                        AddQuad(p0 + r1 * inner, p0 + r0 * inner, p1 + r0 * inner, p1 + r1 * inner, t0, t1);
                    }
                    AddQuad(p0 + r1 * inner, p0 + r1 * outer, p0 + r0 * outer, p0 + r0 * inner, t0, t0);
                    AddQuad(p1 + r0 * inner, p1 + r0 * outer, p1 + r1 * outer, p1 + r1 * inner, t1, t1);
                }
            }
        }

        private void AddQuad(Point3D a, Point3D b, Point3D c, Point3D d, double ta, double tc)
        {
            int start = Positions.Count;
            AddVertex(a, ta);
            AddVertex(b, ta);
            AddVertex(c, tc);
            AddVertex(d, tc);
            TriangleIndices.AddRange(new[] { start, start + 1, start + 2, start, start + 2, start + 3 });
        }

        private void AddVertex(Point3D position, double textureCoordinate)
        {
            Positions.Add(position);
            if (generateTextureCoordinates)
            {
                TextureCoordinates.Add(new Point(textureCoordinate, 0));
            }
        }
    }
}
