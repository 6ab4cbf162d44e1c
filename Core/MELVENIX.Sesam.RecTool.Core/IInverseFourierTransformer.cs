using System.Numerics;

namespace MELVENIX.Sesam.RecTool.Core;

/// <summary>
/// An interface for the inverse Fourier transformation.
/// </summary>
public interface IInverseFourierTransformer
{
    /// <summary>
    /// Initializes the object.
    /// </summary>
    /// <param name="simaCoefficients">The coefficients from SIMA.</param>
    /// <param name="simaFrequencies">The frequencies from SIMA.</param>
    /// <param name="sestraResponses">The responses from SESTRA.</param>
    /// <param name="sestraFrequencies">The frequencies from SESTRA.</param>
    void Init(
        Complex[] simaCoefficients, 
        double[] simaFrequencies,
        Complex[][] sestraResponses,
        double[] sestraFrequencies);

    /// <summary>
    /// Performs inverse fourier transformation with the set inputs and returns
    /// - given time step - a vector of N output values.
    /// </summary>
    /// <param name="timeStep">The time step to calculate for.</param>
    /// <returns>A vector of N output values.</returns>
    double[] Compute(int timeStep);

    /// <summary>
    /// Initializes inverse Fourier transform for real-valued frequency response.
    ///     Frequency conjugate input is not required, as output will be an exact replica of time-domain behaviour.
    /// </summary>
    /// <param name="simaCoefficients">The coefficients from SIMA.</param>
    /// <param name="simaFrequencies">The frequencies from SIMA.</param>
    /// <param name="sestraResponses">The responses from SESTRA.</param>
    /// <param name="sestraFrequencies">The frequencies from SESTRA.</param>
    void InitReal(
        Complex[] simaCoefficients,
        double[] simaFrequencies,
        Complex[][] sestraResponses,
        double[] sestraFrequencies);
}
