namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Limits and tolerances of the engineering checks of a capacity model: angles in degrees
/// (Beta between a stiffener end and its panel edge, Alpha between stiffener segments; an angle
/// above the warning limit is reported), and the length tolerances.
/// </summary>
public class EngineeringTolerances
{
    public EngineeringTolerances(double tolerance, double beta, double betaWarning)
    {
        Tolerance = tolerance;
        Beta = beta;
        BetaWarning = betaWarning;
        Alpha = beta;
        AlphaWarning = betaWarning;
        SegmentLengthTolerance = tolerance;
        Delta = tolerance;
    }

    public double Tolerance { get; }

    public double Beta { get; }

    public double BetaWarning { get; }

    /// <summary>Largest angle between stiffener segments; as Beta unless set.</summary>
    public double Alpha { get; init; }

    /// <summary>Warning limit of the angle between stiffener segments; as BetaWarning unless set.</summary>
    public double AlphaWarning { get; init; }

    /// <summary>Added to half a side width when segment lengths are compared; as Tolerance unless set.</summary>
    public double SegmentLengthTolerance { get; init; }

    /// <summary>Geometric tolerance when elements are looked up; as Tolerance unless set.</summary>
    public double Delta { get; init; }
}
