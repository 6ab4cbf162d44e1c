namespace OBBEBEX.One.Geometry
{
    /// <summary>A mesh of triangles (three vertex indices each into Points) and quads (four each).</summary>
    public class TriangularMesh3D
    {
        public TriangularMesh3D(Point3D[] points, int[] vertexIndices, int[][] quads = null)
        {
            Points = new List<Point3D>(points);
            Indices = new List<int>(vertexIndices);
            Quads = quads ?? [];
        }

        public static TriangularMesh3D Create() => new TriangularMesh3D([], []);

        /// <summary>The triangles of a plate over its node positions (vertex i is the plate's node i).</summary>
        public static TriangularMesh3D Create(GALDALOR.Sesam.Commons.ElementModel.Plate plate) => plate.CreateTriangulatedMesh(null);

        /// <summary>The vertex (in a plate's mesh, the plate's node) at each corner of the triangle.</summary>
        public TriangulationTriangleData TriangleData(int triangle)
        {
            var (a, b, c) = GetTriangleVertexIndices(triangle);
            return new TriangulationTriangleData(a, b, c);
        }

        public List<Point3D> Points { get; }

        protected List<int> Indices { get; }

        public Point3D[] Nodes => Points.ToArray();

        public int[] VertexIndices => Indices.ToArray();

        public int[][] Quads { get; protected set; }

        public int TriangleCount => Indices.Count / 3;

        public IEnumerable<int> GetTriangleIndices() => Enumerable.Range(0, TriangleCount);

        public (int, int, int) GetTriangleVertexIndices(int triangle) =>
            (Indices[3 * triangle], Indices[3 * triangle + 1], Indices[3 * triangle + 2]);

        public void GetQuadPoints(int quad, out Point3D p0, out Point3D p1, out Point3D p2, out Point3D p3)
        {
            var q = Quads[quad];
            (p0, p1, p2, p3) = (Points[q[0]], Points[q[1]], Points[q[2]], Points[q[3]]);
        }

        private IEnumerable<(Point3D A, Point3D B, Point3D C)> Triangles() =>
            GetTriangleIndices().Select(GetTriangleVertexIndices).Select(t => (Points[t.Item1], Points[t.Item2], Points[t.Item3]))
                .Concat(Quads.SelectMany(q => new[] { (Points[q[0]], Points[q[1]], Points[q[2]]), (Points[q[0]], Points[q[2]], Points[q[3]]) }));

        public Box GetBoundingBox() => new Box(Rect3D.FromPoints(Points.ToArray()));

        public void GetBoundingBox(out Point3D max, out Point3D min)
        {
            var r = GetBoundingBox().BoundingBox;
            max = r.Max;
            min = r.Min;
        }

        public bool TryGetBoundingBox(out Box box)
        {
            box = GetBoundingBox();
            return Points.Count > 0;
        }

        /// <summary>The enclosed volume of a closed mesh with outward normals (divergence theorem).</summary>
        public double GetVolume() => Triangles().Sum(t => Vector3D.DotProduct(t.A.ToVector3D(), Vector3D.CrossProduct(t.B.ToVector3D(), t.C.ToVector3D()))) / 6;

        /// <summary>The centre of the enclosed volume; returns the volume.</summary>
        public double GetVolumeCenterPoint(out Point3D center)
        {
            double volume = 0;
            var sum = Vector3D.Zero;
            foreach (var (a, b, c) in Triangles())
            {
                var v = Vector3D.DotProduct(a.ToVector3D(), Vector3D.CrossProduct(b.ToVector3D(), c.ToVector3D())) / 6;
                volume += v;
                sum += v * (a.ToVector3D() + b.ToVector3D() + c.ToVector3D()) / 4;
            }

            center = (sum / volume).ToPoint3D();
            return volume;
        }

        /// <summary>The surface area and its centre.</summary>
        public double GetArea(out Point3D center)
        {
            double area = 0;
            var sum = Vector3D.Zero;
            foreach (var (a, b, c) in Triangles())
            {
                var s = Vector3D.CrossProduct(b - a, c - a).Magnitude / 2;
                area += s;
                sum += s * (a.ToVector3D() + b.ToVector3D() + c.ToVector3D()) / 3;
            }

            center = (sum / area).ToPoint3D();
            return area;
        }

        public double GetArea() => GetArea(out _);
    }

    /// <summary>The corners of one triangle of a mesh.</summary>
    public record TriangulationTriangleData(int P0, int P1, int P2);

    /// <summary>A mesh that the triangles of other meshes are added to (tags and name are not kept).</summary>
    public class TriangularMesh3DBuilder : TriangularMesh3D
    {
        public TriangularMesh3DBuilder()
            : base([], [])
        {
        }

        public void AddTriangles(TriangularMesh3D mesh, IList<object> tags, string name)
        {
            var offset = Points.Count;
            Points.AddRange(mesh.Nodes);
            Indices.AddRange(mesh.VertexIndices.Select(i => i + offset));
            Quads = Quads.Concat(mesh.Quads.Select(q => q.Select(i => i + offset).ToArray())).ToArray();
        }
    }
}
