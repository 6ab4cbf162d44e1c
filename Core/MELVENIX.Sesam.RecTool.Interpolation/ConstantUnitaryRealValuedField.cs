/*
 * Acts as an IInterpolator2DInSteps whose value is 1 + 0i at every frequency and heading. Both
 * evaluation overloads ignore their index and weight arguments. The relevant range starts at index
 * 0 and spans int.MaxValue frequencies, and the heading-major buffer fill throws.
 */
using MELVENIX.Sesam.RecTool.Core;
using System.Numerics;

namespace MELVENIX.Sesam.RecTool.Interpolation
{
    /// <summary>
    /// Evaluates the unitary real field, which returns 1.0 for every value.
    /// </summary>
    public class ConstantUnitaryRealValuedField : IInterpolator2DInSteps
    {
        public bool IsArrayEnabled => true;

        public int FirstFrequencyIndexInclusive => 0;

        public int NumberOfRelevantFrequencies => int.MaxValue;
        public Complex EvaluateCartesian(int frequencyIndex, int index1, int index2, double weight2)
        {
            return new Complex(1.0, 0.0);
        }
        public void EvaluateCartesian(double[] real, double[] imag, int[] indices1, int[] indices2, double[] weight2)
        {
            // Overwrites every element of both output arrays, whatever the lengths of the index
            // and weight arrays.
            Array.Fill(real, 1.0);
            Array.Fill(imag, 0.0);
        }

        public void FillStepResponseBuffersHeadingMajor(float[] real, float[] imag)
        {
            throw new NotSupportedException();
        }
    }
}
