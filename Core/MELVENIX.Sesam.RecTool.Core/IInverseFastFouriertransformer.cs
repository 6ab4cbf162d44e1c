using System.Numerics;

namespace MELVENIX.Sesam.RecTool.Core;

/// <summary>
/// An interface for inverse FFT computation, i.e. to treat a time-domain input signal and
/// correlate with a known frequency-domain transfer function (in the SESAM RecTool case this
/// is the tool response functions from computed from SESTRA).
///
/// Responsibilities:
///     1) Interpolation of tool response function.
///     2) Smoothing/filtering of interpolated tool response function.
///     3) Inverse FFT for the computation of output signals (i.e. the time domain signals representing the tool dynamics).
///
/// </summary>
public interface IInverseFastFourierTransformer
{
    /// <summary>
    /// Initializes the object.
    /// </summary>
    /// <param name="simaCoefficients">The tool response coefficients from Sima.</param>
    /// <param name="simaFrequencies">The tool response coefficient frequencies from Sima.</param>
    /// <param name="smoothingData">The smoothing and interpolating parameters based on unit response function.</param>
    void Init(
        Complex[] simaCoefficients,
        double[] simaFrequencies,
        InterpolationSmoothingConfiguration smoothingData);

    /// <summary>
    /// Computes the inverse FFT from the given Sestra response frequencies to the
    /// Sestra response coefficients.
    /// </summary>
    /// <param name="sestraResponses">The Sestra responses.</param>
    /// <param name="sestraFrequencies">The frequencies of the Sestra responses.</param>
    /// <returns> A set of output coefficients which for each frequency is determined by the interpolated function of Sima coefficients as function of Sestra frequencies.</returns>
    double[] Compute(Complex[] sestraResponses, double[] sestraFrequencies);

    /// <summary>
    /// Real-valued counterpart of Compute: rather than returning a new array, it writes its results
    /// into the caller's coefficients array. The smoothing configuration is passed on each call
    /// here, whereas Compute relies on the one given to Init, so callers must keep the two
    /// consistent if both are used.
    /// </summary>
    void ComputeReal(
        Complex[] sestraResponses,
        double[] sestraFrequencies,
        double[] coefficients,
        InterpolationSmoothingConfiguration smoothingData);
}
