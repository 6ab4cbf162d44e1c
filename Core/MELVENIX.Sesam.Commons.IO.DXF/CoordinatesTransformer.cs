using CSMath;

namespace MELVENIX.Sesam.Commons.IO.DXF;

/// <summary>
/// Transforms coordinates from polyline-defined planes to WCS using DXF's arbitrary axis algorithm.
/// </summary>
internal class CoordinatesTransformer
{
    private static readonly XYZ Wy = new XYZ(0.0, 1.0, 0.0); // AutoCAD's pre-defined vector corresponding to world's Y-axis (vector (0,1,0))
    private static readonly XYZ Wz = new XYZ(0.0, 0.0, 1.0); // AutoCAD's pre-defined vector corresponding to world's Z-axis (vector (0,0,1))
    private readonly double epsilon;


    public CoordinatesTransformer(double epsilon = 1e-6)
    {
        this.epsilon = epsilon;
    }


    /// <summary>
    /// Transforms a point from a polyline's local plane to WCS using DXF's arbitrary axis algorithm.
    /// </summary>
    /// <param name="point">Point with coordinates (x, y, ELEV)</param>
    /// <param name="polylineNormal">Normal vector of the polyline's plane</param>
    /// <param name="referenceNormal">Reference normal vector of the section, usually a global Z-axis (0, 0, 1)</param>
    /// <returns>Transformed point in WCS coordinates</returns>
    public XYZ TransformToWcs(XYZ point, XYZ polylineNormal, XYZ referenceNormal)
    {
        // The equality test compares raw components against the reference, so a non-unit normal
        // pointing along the reference still gets transformed; a normal equal to the reference
        // returns the point unchanged, including its Z.
        if (AreVectorsApproximatelyEqual(polylineNormal, referenceNormal))
        {
            return point; // no transformation needed, already in WCS
        }

        // Normalizing here keeps the basis orthonormal, so a normal of (0, 0, 2) does not double
        // the elevation term below.
        polylineNormal = polylineNormal.Normalize();

        // DXF's arbitrary axis algorithm (AutoCAD):
        // 1. If Normal is other than unit vector (0,0,±1), need to transform Ax and Ay via UCS to old OCS
        // 2. Transform Ax and Ay via new UCS to new OCS
        // 3. Where new Z-axis of UCS == Normal vector

        var (Ax, Ay) = CalculateOcsAxesFromNormal(polylineNormal);

        // transform the point from OCS to WCS using the local coordinate system defined by Ax, Ay, and normal

        // The coordinates in OCS relate to WCS as follows:
        // point_WCS = Ax * point_OCS.X + Ay * point_OCS.Y + normal * point_OCS.Z
        // Where Ax, Ay, normal are the basis vectors of the OCS expressed in WCS coordinates

        // Note: WCS is Z-up right-handed system
        return Ax * point.X + Ay * point.Y + polylineNormal * point.Z;
    }

    /// <summary>
    /// Ax and Ay are both normalized, and Ay is computed as normal cross Ax, so the returned axes
    /// form a right-handed basis with the unit normal.
    /// </summary>
    private static (XYZ Ax, XYZ Ay) CalculateOcsAxesFromNormal(XYZ normal)
    {
        XYZ Ax;

        // Check if normal is close to ±Z axis (0, 0, 1) or (0, 0, -1)
        if (Math.Abs(normal.X) < 1.0 / 64 && Math.Abs(normal.Y) < 1.0 / 64)
        {
            // For normal close to Z-axis, arbitrary x-axis is defined using cross product of WCS Y-axis and the normal
            Ax = XYZ.Cross(Wy, normal);
        }
        else
        {
            // For other normals, use cross product of WCS Z-axis and the normal for arbitrary x-axis
            Ax = XYZ.Cross(Wz, normal);
        }

        // Normalize arbitrary X-axis
        Ax = Ax.Normalize();

        // Calculate arbitrary Y-axis as cross product of normal and arbitrary X-axis
        XYZ Ay = XYZ.Cross(normal, Ax).Normalize();

        return (Ax, Ay);
    }

    /// <summary>
    /// The tolerance is absolute and per component, not an angle, so it behaves the same whatever
    /// the vector length.
    /// </summary>
    internal bool AreVectorsApproximatelyEqual(XYZ a, XYZ b)
    {
        return Math.Abs(a.X - b.X) <= epsilon &&
               Math.Abs(a.Y - b.Y) <= epsilon &&
               Math.Abs(a.Z - b.Z) <= epsilon;
    }
}
