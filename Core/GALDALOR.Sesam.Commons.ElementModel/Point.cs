/*
 * A mutable point of three coordinates with componentwise vector arithmetic; each operator builds
 * a new Point and leaves its operands unchanged.
 */
namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>A point of a beam section's outline (Y and Z in the section plane).</summary>
    public class Point
    {
        public Point()
        {
        }

        public Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public static Point operator +(Point a, Point b) => new Point(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Point operator -(Point a) => new Point(-a.X, -a.Y, -a.Z);

        public static Point operator *(double f, Point a) => new Point(f * a.X, f * a.Y, f * a.Z);

        public static Point operator *(Point a, double f) => f * a;

        /// <summary>
        /// Division follows double arithmetic, so a zero divisor gives infinities or NaN instead of
        /// throwing.
        /// </summary>
        public static Point operator /(Point a, double d) => new Point(a.X / d, a.Y / d, a.Z / d);
    }
}
