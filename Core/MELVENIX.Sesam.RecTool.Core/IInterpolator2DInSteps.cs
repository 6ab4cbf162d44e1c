using System.Numerics;

namespace MELVENIX.Sesam.RecTool.Core;


/// <summary>
/// Interface for evaluating a 2D interpolator from within Interpolate2DInSteps.
/// </summary>
public interface IInterpolator2DInSteps
{
    /// <summary>
    /// Fills the real and imaginary step buffers in heading-major order; both arrays are supplied
    /// by the caller.
    /// </summary>
    void FillStepResponseBuffersHeadingMajor(float[] real, float[] imag);

    /// <summary>
    /// Evaluates the interpolator function for the given frequency and heading indices.
    /// </summary>
    /// <param name="frequencyIndex">The frequency index.</param>
    /// <param name="index1">The heading index.</param>
    /// <returns>The scale factors in Cartesian form.</returns>
    Complex EvaluateCartesian(int frequencyIndex, int index1, int index2, double weight2);

    /// <summary>
    /// Array form of the evaluation: the index, index and weight arrays are read together, and
    /// results go to the matching real and imaginary arrays.
    /// </summary>
    void EvaluateCartesian(
        double[] real,
        double[] imag,
        int[] indices1,
        int[] indices2,
        double[] weight2);

    /// <summary>
    /// Tells whether the array form of EvaluateCartesian is available.
    /// </summary>
    bool IsArrayEnabled { get; }

    /// <summary>
    /// Index of the first frequency that takes part in the evaluation.
    /// </summary>
    int FirstFrequencyIndexInclusive { get; }

    /// <summary>
    /// Count of frequencies evaluated, starting from FirstFrequencyIndexInclusive.
    /// </summary>
    int NumberOfRelevantFrequencies { get; }
}
