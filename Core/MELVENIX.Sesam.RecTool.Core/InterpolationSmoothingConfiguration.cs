namespace MELVENIX.Sesam.RecTool.Core;

/// <summary>
/// Base info to the spline and filter (smoothing) algorithms for
///     Inverse FFT conversion from SIMA to SESTRA using filter and frequency range info from
///     the corresponding timeseries.
///
/// NOTE: Must be set following the inititial computation of the
///     force/moment unit response functions in SESTRA modules and
///     before calling Register2DInterpolationFunctions.
/// </summary>
public struct InterpolationSmoothingConfiguration
{
    /// <summary>
    /// Upper bound of the frequency range used for smoothing and extension.
    /// </summary>
    public double UpperFrequency;

    /// <summary>
    /// Lower bound of that frequency range.
    /// </summary>
    public double LowerFrequency;

    /// <summary>
    /// Whether to smooth near the lower frequency bound.
    /// </summary>
    public bool SmoothenLower;

    public bool SmoothenUpper;

    /// <summary>
    /// Whether to extend the response below the lower bound.
    /// </summary>
    public bool ExtendLower;

    public bool ExtendUpper;
}
