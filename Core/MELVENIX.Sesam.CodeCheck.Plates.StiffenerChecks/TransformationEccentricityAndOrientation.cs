/*
 * Immutable carriers for the stiffener capacity model: the input eccentricity and axes, the
 * transformed result with its 3x3 matrix, plate spacing and thickness with a derived area, segment
 * data and a pressure value. Only CapacityModelPlateGeometry computes anything; the other structs
 * store their constructor arguments as given.
 */
#nullable enable
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

/// <summary>
/// Being a readonly struct does not freeze the arrays it holds: it keeps their references, so
/// writes to elements of Transformation or Eccentricity remain visible through it.
/// </summary>
public readonly struct TransformationEccentricityAndOrientation(bool thePlateSitsAtTheTop, double[] transformation, double[] eccentricity, ColumnOrientation orientation, CommonEnums.LocalSystemType localSystem)
{
    public bool ThePlateSitsAtTheTop { get; } = thePlateSitsAtTheTop;
    public double[] Transformation { get; } = transformation;
    public double[] Eccentricity { get; } = eccentricity;
    public ColumnOrientation Orientation { get; } = orientation;
    public CommonEnums.LocalSystemType LocalSystem { get; } = localSystem;
}

/// <summary>
/// The stiffener methods read Eccentricity[2], so the array needs at least three entries;
/// LocalSystem defaults to OnAxis when omitted.
/// </summary>
public readonly struct EccentricityAndOrientation(double[] eccentricity, ColumnOrientation orientation, CommonEnums.LocalSystemType localSystem = CommonEnums.LocalSystemType.OnAxis)
{
    public double[] Eccentricity { get; } = eccentricity;
    public ColumnOrientation Orientation { get; } = orientation;
    public CommonEnums.LocalSystemType LocalSystem { get; } = localSystem;
}

public readonly struct ColumnOrientation(
    Point x,
    Point y,
    Point z,
    bool hasBeamOnAxis,
    bool beamIsOnAxisAligned,
    CommonEnums.LocalSystemType localSystem = CommonEnums.LocalSystemType.OnAxis)
{
    public Point X { get; } = x;
    public Point Y { get; } = y;
    public Point Z { get; } = z;
    public bool HasBeamOnAxis { get; } = hasBeamOnAxis;
    public bool BeamIsOnAxisAligned { get; } = beamIsOnAxisAligned;
    public CommonEnums.LocalSystemType LocalSystem { get; } = localSystem;
}

/// <summary>
/// default(CapacityModelPlateGeometry) bypasses the constructor, leaving every value zero.
/// </summary>
public readonly struct CapacityModelPlateGeometry
{
    public enum PlateGeometryOptions
    {
        NotDefined = -1,
        Average = 0,
        // the option the ULS workflow passes: spacings and thicknesses as given, the thickness reduced elsewhere
        OverwriteReduceThicknessArea = 1
    }
    /// <summary>
    /// Average replaces both spacings and both thicknesses by their means; every other option,
    /// NotDefined included, keeps them. Example: s1 = 600, s2 = 800, t1 = 12, t2 = 14 gives Area =
    /// 9100 with Average and 0.5 * (7200 + 11200) = 9200 otherwise.
    /// </summary>
    public CapacityModelPlateGeometry(double s1, double s2, double t1, double t2, PlateGeometryOptions option = PlateGeometryOptions.Average)
    {
        if (option == PlateGeometryOptions.Average)
        {
            double sAve = 0.5 * (s1 + s2);
            S1 = sAve;
            S2 = sAve;
            double tAve = 0.5 * (t1 + t2);
            T1 = tAve;
            T2 = tAve;
        }
        else
        {
            S1 = s1;
            S2 = s2;
            T1 = t1;
            T2 = t2;
        }

        Area = 0.5 * (T1 * S1 + T2 * S2);
    }
    public double Area { get; }

    public double S1 { get; }

    public double S2 { get; }

    public double T1 { get; }

    public double T2 { get; }
}

public readonly struct StiffenerModelSegmentInformation(
    int onAxisTransformationNode,
    bool hasBeamOnAxis,
    Point beamAxisDirection,
    bool beamIsOnAxisAligned,
    double[] onAxisTransformation)
{
    public int OnAxisTransformationNode { get; } = onAxisTransformationNode;
    public bool HasBeamOnAxis { get; } = hasBeamOnAxis;
    public Point BeamAxisDirection { get; } = beamAxisDirection;
    public bool BeamIsOnAxisAligned { get; } = beamIsOnAxisAligned;
    public double[] OnAxisTransformation { get; } = onAxisTransformation;
}

public readonly struct CapacityModelPressuresLoads
{
    public CapacityModelPressuresLoads(double pDir)
    {
        PDir = pDir;
    }
    public double PDir { get; }
}
