// Stand-in for the CSMath vectors that ACadSharp hands out, written from 033's calls.
namespace CSMath;

public readonly struct XY(double x, double y)
{
    public double X { get; } = x;

    public double Y { get; } = y;
}

public readonly struct XYZ(double x, double y, double z)
{
    public double X { get; } = x;

    public double Y { get; } = y;

    public double Z { get; } = z;

    public static XYZ Cross(XYZ a, XYZ b) => new(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

    public XYZ Normalize()
    {
        double length = Math.Sqrt(X * X + Y * Y + Z * Z);
        return new XYZ(X / length, Y / length, Z / length);
    }

    public static XYZ operator *(XYZ v, double f) => new(v.X * f, v.Y * f, v.Z * f);

    public static XYZ operator +(XYZ a, XYZ b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
}
