namespace MELVENIX.Sesam.RecTool.Core;

/// <summary>
/// Represents an interface for the Fast Fourier Transform (FFT) operations.
/// </summary>
public interface IFastFourierTransformer
{
    /// <summary>
    /// Transforms a time domain input signal to a double vector of frequencies in [rad/s]
    /// and a double vector of amplitudes in [rad].
    /// </summary>
    /// <param name="timeSignal">Time domain signal.</param>
    /// <returns>A double tuple of frequencies in [rad/s] and amplitudes in [rad]</returns>
    (double[] Frequencies, double[] Amplitudes) Transform(double[] timeSignal);
}
