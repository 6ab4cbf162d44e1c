/*
 * A mutable 3D position whose arithmetic mixes points, vectors and Matrix3D transforms: point
 * minus point gives a Vector3D, and point plus or minus a vector gives a point. NaN coordinates
 * mark an undefined point, and comparisons are either exact or within a tolerance.
 */
namespace OBBEBEX.One.Geometry
{
    /// <summary>A position in 3D space.</summary>
    public struct Point3D : IEquatable<Point3D>, IFormattable
    {
        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public static Point3D Origin => new Point3D(0, 0, 0);

        /// <summary>
        /// Undefined is NaN in every coordinate, but IsNaN already reports a single NaN coordinate,
        /// so a point that is only partly NaN also counts as undefined.
        /// </summary>
        public static Point3D Undefined => new Point3D(double.NaN, double.NaN, double.NaN);

        public static bool IsUndefined(Point3D p) => p.IsNaN();

        public bool IsNaN() => double.IsNaN(X) || double.IsNaN(Y) || double.IsNaN(Z);

        public Vector3D ToVector3D() => new Vector3D(X, Y, Z);

        public Point3D Transform(Matrix3D m) => m.Transform(this);

        public double DistanceTo(Point3D p) => (this - p).Magnitude;

        /// <summary>The dot product of the position vector with the vector.</summary>
        public double Dot(Vector3D v) => X * v.X + Y * v.Y + Z * v.Z;

        public double DistanceSquared(Point3D p) => (this - p).MagnitudeSquared;

        public bool EqualsWithTolerance(Point3D p, double tolerance) => CompareWithTolerance(p, tolerance) == 0;

        /// <summary>0 when every coordinate is within the tolerance, else the sign of the first that differs.</summary>
        public int CompareWithTolerance(Point3D p, double tolerance)
        {
            // X, then Y, then Z are checked, and the first coordinate that is off by more than the
            // tolerance decides. With tolerance 0.1, (1, 5, 0) against (1.05, 2, 0) passes X, then
            // fails Y with 5 > 2, so the result is 1. A difference exactly equal to the tolerance
            // still counts as equal.
            foreach (var (a, b) in new[] { (X, p.X), (Y, p.Y), (Z, p.Z) })
            {
                if (Math.Abs(a - b) > tolerance)
                {
                    return a < b ? -1 : 1;
                }
            }

            return 0;
        }

        public static Vector3D operator -(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Point3D operator +(Point3D p, Vector3D v) => new Point3D(p.X + v.X, p.Y + v.Y, p.Z + v.Z);

        public static Point3D operator -(Point3D p, Vector3D v) => new Point3D(p.X - v.X, p.Y - v.Y, p.Z - v.Z);

        /// <summary>
        /// Written either way round, the matrix acts on the point as a column vector, the same as m
        /// * p; this is not a row-vector product.
        /// </summary>
        public static Point3D operator *(Point3D p, Matrix3D m) => m.Transform(p);

        public static bool operator ==(Point3D a, Point3D b) => a.Equals(b);

        public static bool operator !=(Point3D a, Point3D b) => !a.Equals(b);

        /// <summary>
        /// double.Equals treats NaN as equal to NaN, so two Undefined points compare equal and hash
        /// alike, and == follows this.
        /// </summary>
        public bool Equals(Point3D other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);

        public override bool Equals(object obj) => obj is Point3D p && Equals(p);

        public override int GetHashCode() => HashCode.Combine(X, Y, Z);

        /// <summary>
        /// With the invariant culture the decimal mark is always '.', and the commas separate the
        /// coordinates, as in "1.5,2,3".
        /// </summary>
        public override string ToString() => ToString(null, CultureInfo.InvariantCulture);

        public string ToString(string format, IFormatProvider provider) =>
            string.Format(provider, "{0},{1},{2}", X.ToString(format, provider), Y.ToString(format, provider), Z.ToString(format, provider));
    }
}
