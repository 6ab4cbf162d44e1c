namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Vector algebra on points (as position vectors) and on 3-component arrays.
/// </summary>
public static class PointAlgorithms
{
    public static double DotProduct(Point a, Point b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

    public static double DotProduct(double[] a, double[] b) => a[0] * b[0] + a[1] * b[1] + a[2] * b[2];

    public static Point CrossProduct(Point a, Point b) =>
        new(a.Id, a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X, Point.PointType.Vector);

    public static double[] CrossProduct(double[] a, double[] b) =>
        [a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0]];

    public static double Length(Point a) => Math.Sqrt(DotProduct(a, a));

    public static double Length(double[] a) => Math.Sqrt(DotProduct(a, a));

    /// <summary>Distance between two points.</summary>
    public static double Length(Point a, Point b) => Length(GetVector(a, b));

    /// <summary>The vector from <paramref name="from"/> to <paramref name="to"/>.</summary>
    public static Point GetVector(Point from, Point to, Point.PointType type = Point.PointType.Vector) =>
        new(from.Id, to.X - from.X, to.Y - from.Y, to.Z - from.Z, type);

    /// <summary>The point scaled to unit length; a zero vector is returned as it is.</summary>
    public static Point Normalize(Point a)
    {
        double length = Length(a);
        return length == 0.0 ? new Point(a.Id, a.X, a.Y, a.Z, a.Type) : new Point(a.Id, a.X / length, a.Y / length, a.Z / length, a.Type);
    }

    public static double[] Normalize(double[] a)
    {
        double length = Length(a);
        return length == 0.0 ? [a[0], a[1], a[2]] : [a[0] / length, a[1] / length, a[2] / length];
    }

    /// <summary>The unit vector from <paramref name="from"/> to <paramref name="to"/>.</summary>
    public static Point GetNormalizedVector(Point from, Point to) => Normalize(GetVector(from, to));

    /// <summary>The unit direction from <paramref name="from"/> to <paramref name="to"/> as an array.</summary>
    public static double[] ScalePointVector(Point from, Point to)
    {
        Point direction = GetNormalizedVector(from, to);
        return [direction.X, direction.Y, direction.Z];
    }

    /// <summary>Multiplies the vector by a 3x3 matrix given row by row in 9 values.</summary>
    public static double[] TransformPoint(double[] vector, double[] matrix)
    {
        var result = new double[3];
        TransformPoint(vector, matrix, result);
        return result;
    }

    public static void TransformPoint(double[] vector, double[] matrix, double[] result)
    {
        double x = vector[0], y = vector[1], z = vector[2];
        for (int row = 0; row < 3; row++)
            result[row] = matrix[3 * row] * x + matrix[3 * row + 1] * y + matrix[3 * row + 2] * z;
    }
}
