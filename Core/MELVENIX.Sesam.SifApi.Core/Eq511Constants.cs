namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Angle limits in degrees used by the eq. 5.11 checks.
/// </summary>
public static class Eq511Constants
{
    // Note, if changed, make sure the corresponding SIN constants are changed consistently.
    // In particular, set the variables for ALLOWABLE limits and AMALLOW in a consistent fashion.
    //
    public const double PerpBoundDeg = 60.0;
    public const double ParBoundDeg = 45.0;
    public const double HalfPlaneBoundDeg = 90.0;
}
