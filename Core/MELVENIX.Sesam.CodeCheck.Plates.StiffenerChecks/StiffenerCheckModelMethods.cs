/*
 * Decides whether a stiffener's local axes and eccentricity are turned 180 degrees about local x,
 * and returns them relabelled as the reference system together with the matrix used. The public
 * entry reads the sign of the z eccentricity and falls back to the direction of the local z axis
 * when that is zero. It then hands off to a builder that returns either the identity or diag(1,
 * -1, -1). The two-component helpers serve that fallback, comparing against the axis in
 * ColumnModelDefinitions.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

public static class StiffenerCheckModelMethods
{
    public static TransformationEccentricityAndOrientation GetTransformationEccentricityAndOrientation(int connectionKey, EccentricityAndOrientation eccentricityAndOrientation)
    {
        // Index 2 is the local z offset, so Eccentricity needs at least three entries; a NaN value
        // fails both tests and falls through to the axis check.
        double LocalZ = eccentricityAndOrientation.Eccentricity[2];
        if (LocalZ > 0)
        {
            return ThePlateIsBelowTheStiffenerRotateTheCapacityModel(eccentricityAndOrientation);
        }
        else if (LocalZ < 0)
        { return ThePlateIsAboveTheStiffenerNoRotationRequired(eccentricityAndOrientation); }

        // otherwise (if LocalZ==0) check the normal against the capacity model axis
        double[] CapacityModelLocalZArrow = ColumnModelDefinitions.LocalZAxis2D;
        // Only the Y and Z components of the local z axis are kept, so the dot product with [0, 1]
        // is its normalized Z component. For example, (0, 0, -1) gives [0, -1], a dot product of
        // -1, and the rotating branch.
        double[] StiffenerGlobalYArrow = Normalize2([eccentricityAndOrientation.Orientation.Z.X, eccentricityAndOrientation.Orientation.Z.Y, eccentricityAndOrientation.Orientation.Z.Z]);
        var DotProductVctConsoleApp1 = DotProduct2(CapacityModelLocalZArrow, StiffenerGlobalYArrow);
        // Negative results, and NaN, rotate; zero or positive keeps the axes.
        if (!(DotProductVctConsoleApp1 >= 0))
        {
            return ThePlateIsBelowTheStiffenerRotateTheCapacityModel(eccentricityAndOrientation);
        }
        else
        {
            return ThePlateIsAboveTheStiffenerNoRotationRequired(eccentricityAndOrientation);
        }
    }

    /// <summary>
    /// The identity matrix is returned; axes and eccentricity pass through unchanged, only
    /// relabelled as the reference system.
    /// </summary>
    private static TransformationEccentricityAndOrientation ThePlateIsAboveTheStiffenerNoRotationRequired(EccentricityAndOrientation eccentricityAndOrientation)
    {
        double[] Transformation_0 = [1, 0, 0, 0, 1, 0, 0, 0, 1];
        ColumnOrientation localCoordinateSystem = eccentricityAndOrientation.Orientation;
        ColumnOrientation ColumnLocalCoordedinateSystem = new(localCoordinateSystem.X, localCoordinateSystem.Y, localCoordinateSystem.Z,
            localCoordinateSystem.HasBeamOnAxis, localCoordinateSystem.BeamIsOnAxisAligned, CommonEnums.LocalSystemType.Reference);
        EccentricityAndOrientation eccentricityAndOrientationAlreadyInReferenceSystem = new(eccentricityAndOrientation.Eccentricity, ColumnLocalCoordedinateSystem, CommonEnums.LocalSystemType.Reference);
        return new TransformationEccentricityAndOrientation(
            true, Transformation_0, eccentricityAndOrientationAlreadyInReferenceSystem.Eccentricity, eccentricityAndOrientationAlreadyInReferenceSystem.Orientation, CommonEnums.LocalSystemType.Reference);
    }

    private static TransformationEccentricityAndOrientation ThePlateIsBelowTheStiffenerRotateTheCapacityModel(EccentricityAndOrientation eccentricityAndOrientation)
    {
        // A 180-degree turn about local x: y and z components change sign. For example,
        // eccentricity [0, 10, 50] becomes [0, -10, -50], so a positive z offset ends up negative.
        double[] Transformation_0 = [1, 0, 0, 0, -1, 0, 0, 0, -1];

        ColumnOrientation localCoordinateSystem = eccentricityAndOrientation.Orientation;

        double[] RotatedYVector = MatVecOps.MatrixVectorMultiply(3, Transformation_0, localCoordinateSystem.Y.Xyz);
        double[] RotatedZVector = MatVecOps.MatrixVectorMultiply(3, Transformation_0, localCoordinateSystem.Z.Xyz);

        Point LocalX = new(-1, localCoordinateSystem.X.X, localCoordinateSystem.X.Y, localCoordinateSystem.X.Z);
        Point LocalY = new(-2, RotatedYVector[0], RotatedYVector[1], RotatedYVector[2]);
        Point LocalZ = new(-3, RotatedZVector[0], RotatedZVector[1], RotatedZVector[2]);
        // X is copied as is since the matrix leaves it fixed; all three axes are normalized again.
        ColumnOrientation rotatedLocalCoordinateSystem = new(PointAlgorithms.Normalize(LocalX), PointAlgorithms.Normalize(LocalY), PointAlgorithms.Normalize(LocalZ),
            localCoordinateSystem.HasBeamOnAxis, localCoordinateSystem.BeamIsOnAxisAligned, CommonEnums.LocalSystemType.Reference);

        double[] TransformedFreeHands = MatVecOps.MatrixVectorMultiply(3, Transformation_0, eccentricityAndOrientation.Eccentricity);
        EccentricityAndOrientation eccentricityAndOrientationAlreadyInReferenceSystem =
            new(TransformedFreeHands, rotatedLocalCoordinateSystem, CommonEnums.LocalSystemType.Reference);
        return new TransformationEccentricityAndOrientation(
            true, Transformation_0, eccentricityAndOrientationAlreadyInReferenceSystem.Eccentricity, eccentricityAndOrientationAlreadyInReferenceSystem.Orientation, CommonEnums.LocalSystemType.Reference);
    }

    public static double[] Normalize2(IReadOnlyList<double> vec)
    {//only for the local coordinate system of the column!!
        double lengthOfVector = Length2(vec);
        // A zero or NaN length fails this test and reaches the exception below. For example, [5,
        // 0, 0] has Length2 = 0 because component 0 is ignored.
        if (lengthOfVector > 0)
        {
            double invLen = 1.0 / lengthOfVector;
            if (double.IsNaN(invLen) || double.IsInfinity(invLen))
            {
                throw new SesamCoreUlsCapacityModelException("StiffenerCheckModelMethods.Normalize2 - Illegal floating point operations resulted in 1.0/lengthOfVector that was NaN or Infinity for the current vector.");
            }

            return [vec[1] * invLen, vec[2] * invLen];
        }

        throw new SesamCoreUlsCapacityModelException("StiffenerCheckModelMethods.Normalize2 - The vector is degenerated (it is an origin). Length = " +
            lengthOfVector.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Length2 reads components 1 and 2, whereas CrossProduct2 and DotProduct2 read 0 and 1,
    /// matching the two-element output of Normalize2.
    /// </summary>
    public static double Length2(IReadOnlyList<double> vec) => Math.Sqrt(vec[1] * vec[1] + vec[2] * vec[2]);
    public static double CrossProduct2(IReadOnlyList<double> vec1, IReadOnlyList<double> vec2) => vec1[0] * vec2[1] - vec1[1] * vec2[0];
    public static double DotProduct2(IReadOnlyList<double> vec1, IReadOnlyList<double> vec2) => (vec1[0] * vec2[0]) + (vec1[1] * vec2[1]);
}

/// <summary>
/// These arrays are public, static and writable, so changing an element alters the reference axis
/// for every later call.
/// </summary>
public static class ColumnModelDefinitions
{
    /// <summary>
    /// 2D vector
    /// </summary>
    public static double[] LocalZAxis2D = [0, 1];

    /// <summary>
    /// 2D vector
    /// </summary>
    public static double[] OrientationPlate2D = [0, 1];

    public static double ZPlate = 0;
}
