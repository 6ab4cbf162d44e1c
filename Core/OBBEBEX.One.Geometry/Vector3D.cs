namespace OBBEBEX.One.Geometry
{
    /// <summary>A direction and magnitude in 3D space.</summary>
    public struct Vector3D : IEquatable<Vector3D>, IFormattable
    {
        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Settable members on a struct mean that changing a copy leaves the original unchanged.
        /// </summary>
        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public static Vector3D Zero => new Vector3D(0, 0, 0);

        public static Vector3D Undefined => new Vector3D(double.NaN, double.NaN, double.NaN);

        public static Vector3D UnitX => new Vector3D(1, 0, 0);

        public static Vector3D UnitY => new Vector3D(0, 1, 0);

        public static Vector3D UnitZ => new Vector3D(0, 0, 1);

        /// <summary>
        /// XAxis, YAxis and ZAxis are the same values as UnitX, UnitY and UnitZ.
        /// </summary>
        public static Vector3D XAxis => UnitX;

        public static Vector3D YAxis => UnitY;

        public static Vector3D ZAxis => UnitZ;

        public double Magnitude => Math.Sqrt(MagnitudeSquared);

        public double MagnitudeSquared => X * X + Y * Y + Z * Z;

        /// <summary>
        /// Norm and Length are the same as Magnitude.
        /// </summary>
        public double Norm => Magnitude;

        public double Length => Magnitude;

        public double LengthSquared => MagnitudeSquared;

        public bool IsNaN() => double.IsNaN(X) || double.IsNaN(Y) || double.IsNaN(Z);

        /// <summary>This vector scaled to length one (NaN for the zero vector).</summary>
        public Vector3D Normalized() => this / Magnitude;

        public double Dot(Vector3D v) => DotProduct(this, v);

        public Vector3D Cross(Vector3D v) => CrossProduct(this, v);

        public Point3D ToPoint3D() => new Point3D(X, Y, Z);

        public static double DotProduct(Vector3D a, Vector3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3D CrossProduct(Vector3D a, Vector3D b) =>
            new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        /// <summary>The angle between two vectors in degrees.</summary>
        public static double AngleBetween(Vector3D a, Vector3D b) =>
            Math.Atan2(CrossProduct(a, b).Magnitude, DotProduct(a, b)) * 180 / Math.PI;

        /// <summary>Reads "x,y,z" (or the culture's list separator, or spaces).</summary>
        public static Vector3D Parse(string source, IFormatProvider provider)
        {
            // Splits only on ',', ';' and ' ', collapsing runs. Numbers must not contain these
            // characters. For example, "1, 2 ,3" reads as (1, 2, 3).
            var parts = source.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 3)
            {
                throw new FormatException("Invalid Vector3D format: " + source);
            }

            return new Vector3D(
                double.Parse(parts[0], NumberStyles.Float, provider),
                double.Parse(parts[1], NumberStyles.Float, provider),
                double.Parse(parts[2], NumberStyles.Float, provider));
        }

        public static Vector3D operator +(Vector3D a, Vector3D b) => new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Vector3D operator -(Vector3D a, Vector3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Vector3D operator -(Vector3D a) => new Vector3D(-a.X, -a.Y, -a.Z);

        public static Vector3D operator *(Vector3D a, double f) => new Vector3D(a.X * f, a.Y * f, a.Z * f);

        public static Vector3D operator *(double f, Vector3D a) => a * f;

        /// <summary>
        /// Dividing by 0 gives infinities or NaN and throws no exception.
        /// </summary>
        public static Vector3D operator /(Vector3D a, double f) => new Vector3D(a.X / f, a.Y / f, a.Z / f);

        public static bool operator ==(Vector3D a, Vector3D b) => a.Equals(b);

        public static bool operator !=(Vector3D a, Vector3D b) => !a.Equals(b);

        /// <summary>
        /// double.Equals treats NaN as equal to NaN, so Undefined == Undefined is true.
        /// </summary>
        public bool Equals(Vector3D other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);

        public override bool Equals(object obj) => obj is Vector3D v && Equals(v);

        /// <summary>
        /// The hash comes from exact values, matching Equals.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);

        public override string ToString() => ToString(null, CultureInfo.InvariantCulture);

        public string ToString(string format, IFormatProvider provider) =>
            string.Format(provider, "{0},{1},{2}", X.ToString(format, provider), Y.ToString(format, provider), Z.ToString(format, provider));
    }
}
