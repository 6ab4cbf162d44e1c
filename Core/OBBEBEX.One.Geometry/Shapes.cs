// The smaller shapes (rotation, coordinate system, line, polygon, ray, box).
namespace OBBEBEX.One.Geometry
{
    /// <summary>A rotation by an angle (radians) about an axis.</summary>
    public struct Quaternion
    {
        public Quaternion(Vector3D axis, double angle)
        {
            Axis = axis;
            Angle = angle;
        }

        public Vector3D Axis { get; }

        public double Angle { get; }
    }

    /// <summary>A coordinate system: its origin and axes, held as the matrix from it to the global system.</summary>
    public struct Xyz
    {
        private Matrix3D matrix;

        public Xyz(Matrix3D matrix)
        {
            this.matrix = matrix;
        }

        public static Xyz Identity => new Xyz(Matrix3D.Identity);

        public Point3D Origin => matrix.TranslationPart.ToPoint3D();

        /// <summary>Moves the system by the position vector of the point.</summary>
        public void Translate(Point3D p) => matrix.Translate(p);

        public Xyz GetInverse() => new Xyz(matrix.GetInverse());

        public static implicit operator Matrix3D(Xyz xyz) => xyz.matrix;
    }

    /// <summary>The line through P0 and P1.</summary>
    public class LineWith3D
    {
        public LineWith3D()
        {
        }

        public LineWith3D(Point3D p0, Point3D p1)
        {
            ConstructPointPoint(p0, p1);
        }

        public Point3D P0 { get; private set; }

        public Point3D P1 { get; private set; }

        public void ConstructPointPoint(Point3D p0, Point3D p1)
        {
            P0 = p0;
            P1 = p1;
        }

        /// <summary>The foot of the point on the line: LineLoc is 0 at P0 and 1 at P1; Distance is from the line.</summary>
        public (double LineLoc, double Distance) DeconstructPoint3D(Point3D p)
        {
            var d = P1 - P0;
            var t = Vector3D.DotProduct(p - P0, d) / d.MagnitudeSquared;
            return (t, (p - (P0 + d * t)).Magnitude);
        }

        public double DistanceToPoint(Point3D p) => DeconstructPoint3D(p).Distance;
    }

    /// <summary>A closed polygon in a plane.</summary>
    public class Polygon2D
    {
        private readonly double[] x;
        private readonly double[] y;

        public Polygon2D(double[] x, double[] y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>The enclosed area (shoelace formula; positive for either orientation).</summary>
        public double Area
        {
            get
            {
                double sum = 0;
                for (int i = 0, j = x.Length - 1; i < x.Length; j = i++)
                {
                    sum += x[j] * y[i] - x[i] * y[j];
                }

                return Math.Abs(sum) / 2;
            }
        }
    }

    /// <summary>A ray from an origin in a direction.</summary>
    public struct Ray3D
    {
        public Ray3D(Point3D origin, Vector3D direction)
        {
            Origin = origin;
            Direction = direction;
        }

        public Point3D Origin { get; }

        public Vector3D Direction { get; }

        public static Ray3D Undefined => new Ray3D(Point3D.Undefined, Vector3D.Undefined);

        public static bool IsUndefined(Ray3D ray) => ray.Origin.IsNaN() || ray.Direction.IsNaN();
    }

    /// <summary>Where a box lies relative to a plane.</summary>
    public enum BoundingBoxPlaneRelation
    {
        OnPositiveSide,
        OnNegativeSide,
        Intersecting,
    }

    /// <summary>An axis-aligned bounding box.</summary>
    public struct Box
    {
        public Box(Rect3D boundingBox)
        {
            BoundingBox = boundingBox;
        }

        public Rect3D BoundingBox { get; }

        public BoundingBoxPlaneRelation GetPlaneRelation(Plane plane)
        {
            var r = BoundingBox;
            var d = new[] { r.FrontBottomLeft, r.FrontBottomRight, r.FrontTopLeft, r.FrontTopRight, r.BackBottomLeft, r.BackBottomRight, r.BackTopLeft, r.BackTopRight }
                .Select(plane.Evaluate).ToList();
            return d.All(v => v > 0) ? BoundingBoxPlaneRelation.OnPositiveSide
                : d.All(v => v < 0) ? BoundingBoxPlaneRelation.OnNegativeSide
                : BoundingBoxPlaneRelation.Intersecting;
        }
    }

    /// <summary>A four-noded quadrilateral with corners in 3D, in node order.</summary>
    public class FourNodedQuadWith3D
    {
        public FourNodedQuadWith3D(Point3D p0, Point3D p1, Point3D p2, Point3D p3)
        {
            (P0, P1, P2, P3) = (p0, p1, p2, p3);
        }

        public Point3D P0 { get; }

        public Point3D P1 { get; }

        public Point3D P2 { get; }

        public Point3D P3 { get; }

        /// <summary>The area in the quad's own plane: half the cross product of its diagonals.</summary>
        public double ComputeArea() => Vector3D.CrossProduct(P2 - P0, P3 - P1).Magnitude / 2;
    }

    public static class DoubleExtensions
    {
        /// <summary>Whether the two values are equal when rounded to six decimals.</summary>
        public static bool RoundedEquals(this double a, double b) => Math.Round(a, 6) == Math.Round(b, 6);

        /// <summary>0 when the values are within the tolerance, else the sign of their difference.</summary>
        public static int CompareWithTolerance(this double a, double b, double tolerance) => Math.Abs(a - b) <= tolerance ? 0 : a < b ? -1 : 1;
    }
}
