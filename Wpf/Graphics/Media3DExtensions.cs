/*
 * Converts geometry values between Matrix3D, Rect3D, Point3D, Vector3D and Point and their
 * Media-prefixed counterparts, copying each component. The collection overloads turn sequences
 * into frozen WPF collections, with fast paths for lists and arrays that skip LINQ enumeration.
 */
namespace OBBEBEX.One.Graphics.Desktop.Wpf;

public static class Media3DExtensions
{
    public static Matrix3D ToOne(this MediaMatrix3D value)
    {
        // All sixteen entries carry over in place; the fourth-row translation goes through
        // OffsetX, OffsetY and OffsetZ on both sides.
        return new(value.M11, value.M12, value.M13, value.M14,
            value.M21, value.M22, value.M23, value.M24,
            value.M31, value.M32, value.M33, value.M34,
            value.OffsetX, value.OffsetY, value.OffsetZ, value.M44);

    }

    public static MediaMatrix3D ToMedia3D(this Matrix3D value)
    {
        return new(value.M11, value.M12, value.M13, value.M14,
            value.M21, value.M22, value.M23, value.M24,
            value.M31, value.M32, value.M33, value.M34,
            value.OffsetX, value.OffsetY, value.OffsetZ, value.M44);

    }

    public static Rect3D ToOne(this MediaRect3D rect)
    {
        // An empty WPF rectangle stores infinite position and negative infinite size, so it is
        // mapped to Rect3D.Empty rather than copied.
        return rect.IsEmpty ? Rect3D.Empty : new(rect.X, rect.Y, rect.Z, rect.SizeX, rect.SizeY, rect.SizeZ);
    }

    public static Point3D ToOne(this MediaPoint3D point)
    {
        return new(point.X, point.Y, point.Z);
    }

    public static Vector3D ToOne(this MediaVector3D vector)
    {
        return new(vector.X, vector.Y, vector.Z);
    }

    public static MediaRect3D ToMedia3D(this Rect3D rect)
    {
        // The corner P1 becomes the WPF origin; empty maps to MediaRect3D.Empty because the WPF
        // constructor rejects negative sizes.
        return rect.IsEmpty ? MediaRect3D.Empty : new(rect.P1.X, rect.P1.Y, rect.P1.Z, rect.SizeX, rect.SizeY, rect.SizeZ);
    }


    public static MediaPoint3D ToMedia3D(this Point3D point)
    {
        return new(point.X, point.Y, point.Z);
    }

    public static MediaPoint ToWindows(this Point point)
    {
        return new(point.X, point.Y);
    }

    public static MediaVector3D ToMedia3D(this Vector3D vector)
    {
        return new(vector.X, vector.Y, vector.Z);
    }

    public static Point3DCollection ToMedia3D(this IEnumerable<Point3D> value)
    {
        // A null sequence gives a new empty collection, not an exception.
        if (value == null)
            return [];

        if (value is List<Point3D> list)
        {
            // ConvertAll builds a right-sized list without LINQ enumeration, and the collection
            // constructor copies from it.
            Point3DCollection pointCollection = new(list.ConvertAll(p => new MediaPoint3D(p.X, p.Y, p.Z)));
            // Freezing makes the collection read-only and lets it be used from threads other than
            // the one that created it, and WPF can skip change tracking.
            pointCollection.Freeze();
            return pointCollection;
        }

        if (value is Point3D[] array)
        {
            Point3DCollection pointCollection = new(System.Array.ConvertAll(array, p => new MediaPoint3D(p.X, p.Y, p.Z)));
            pointCollection.Freeze();
            return pointCollection;
        }

        // Any other sequence is enumerated once through the per-point ToMedia3D conversion.
        Point3DCollection pointCollection1 = new(value.Select(p => p.ToMedia3D()));
        pointCollection1.Freeze();
        return pointCollection1;
    }

    public static Vector3DCollection ToMedia3D(this IEnumerable<Vector3D> value)
    {
        if (value == null)
            return [];

        if (value is List<Vector3D> list)
        {
            Vector3DCollection pointCollection = new(list.ConvertAll(p => new MediaVector3D(p.X, p.Y, p.Z)));
            pointCollection.Freeze();
            return pointCollection;
        }

        if (value is Vector3D[] array)
        {
            Vector3DCollection pointCollection = new(System.Array.ConvertAll(array, p => new MediaVector3D(p.X, p.Y, p.Z)));
            pointCollection.Freeze();
            return pointCollection;
        }

        Vector3DCollection pointCollection1 = new Vector3DCollection(value.Select(p => p.ToMedia3D()));
        pointCollection1.Freeze();

        return pointCollection1;
    }

    /// <summary>
    /// Builds a 2D PointCollection from Point values, following the same null, list, array and
    /// fallback paths as the 3D overloads.
    /// </summary>
    public static PointCollection ToMedia3D(this IEnumerable<Point> value)
    {
        if (value == null)
            return [];

        if (value is List<Point> list)
        {
            PointCollection pointCollection = new(list.ConvertAll(p => new MediaPoint(p.X, p.Y)));
            pointCollection.Freeze();
            return pointCollection;
        }

        if (value is Point[] array)
        {
            PointCollection pointCollection = new(System.Array.ConvertAll(array, p => new MediaPoint(p.X, p.Y)));
            pointCollection.Freeze();
            return pointCollection;
        }

        PointCollection pointCollection1 = new(value.Select(p => p.ToWindows()));
        pointCollection1.Freeze();
        return pointCollection1;
    }
}
