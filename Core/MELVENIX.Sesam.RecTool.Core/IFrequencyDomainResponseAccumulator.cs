using System;
using System.Numerics;

namespace MELVENIX.Sesam.RecTool.Core;

/// <summary>
/// An interface for the InterpolatingFrequencyDomainResponseAccumulator.
/// </summary>
public interface IFrequencyDomainResponseAccumulator
{
    /// <summary>
    /// Initializes the accumulator.
    /// </summary>
    /// <param name="simaCoefficients">The coefficients from SIMA.</param>
    /// <param name="simaFrequencies">The frequencies from SIMA.</param>
    void Init(
        Complex[] simaCoefficients,
        double[] simaFrequencies,
        InterpolationSmoothingConfiguration smoothingData);

    /// <summary>
    /// Adds a set of Sestra responses for a given nominal tool response coefficient.
    /// </summary>
    /// <param name="sestraResponses">The Sestra responses.</param>
    /// <param name="sestraFrequencies">The Sestra response frequencies.</param>
    /// <param name="coefficients">The nominal tool response coefficient.</param>
    void AddResponse(
        Complex[] sestraResponses,
        double[] sestraFrequencies,
        double[] coefficients,
        InterpolationSmoothingConfiguration smoothingData);

    /// <summary>
    /// Adds all sets of Sestra responses for a given nominal tool response coefficient.
    /// </summary>
    /// <param name="sestraResponses">All Sestra responses for all headings and incoming different frequencies.</param>
    /// <param name="sestraFrequencies">The Sestra response frequencies.</param>
    /// <param name="coefficients">The nominal tool response coefficient.</param>
    void AddResponse(
        Complex[][] sestraResponses,
        double[] sestraFrequencies,
        double[][] coefficients,
        InterpolationSmoothingConfiguration smoothingData);

    /// <summary>
    /// Initializes 2D accumuation:
    ///     For each response frequency and heading, evaluates the 2D interpolation function to transform
    ///     amplitude and phase to the given coefficient(s) of different (output) freqencies and heading.
    ///
    ///     NOTE: This is used for simulations excluding regular waves.
    /// </summary>
    /// <param name="coefficients">The nominal tool response output coefficients. Indices: [output_frequency, heading_angle]</param>
    /// <param name="interpolatorFunction">Interpolation + smoothing logic.</param>
    /// <param name="disregardSmoothingConfiguration">Indicates whether to disregard the previously supplied InterpolationSmoothingConfiguration.</param>
    void AddResponse2D(
        double[][] coefficients,
        Action<double, Complex[]> interpolatorFunction,
        bool disregardSmoothingConfiguration = false);

    /// <summary>
    /// Adds a all sets of Sestra responses for a given nominal tool response coefficient.
    /// </summary>
    /// <param name="coefficients">The nominal tool response coefficient.</param>
    /// <param name="interpolatorFunction">Interpolation logic.</param>
    /// <param name="headingsDeg">Heading angles in which to evaluate interpolator.</param>
    void AddResponse2D(
        double[][] coefficients,
        Action<double, double, Complex[]> interpolatorFunction,
        double[] headingsDeg);

    /// <summary>
    /// Gets the number of time steps denoting the resulting signals of tool dynamics due to
    /// incoming waves.
    /// </summary>
    int NumberOfTimeSteps { get; }
}
