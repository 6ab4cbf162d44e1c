namespace MELVENIX.Sesam.RecTool.Core;

/// <summary>
/// Represents an interface for the Fast Fourier Transform (FFT) operations.
/// </summary>
public interface IFastFourierTransformer
{
    /// <summary>
    /// Transforms a time domain input signal to the real and imaginary parts of its spectrum.
    /// </summary>
    /// <param name="timeSignal">Time domain signal.</param>
    /// <returns>A double tuple of the real and the imaginary parts</returns>
    (double[] Real, double[] Imaginary) Transform(double[] timeSignal);
}
