using MELVENIX.Sesam.RecTool.Core;

namespace MELVENIX.Sesam.RecTool.RecTool1;

/// <summary>
/// Rotates six-component series in place by applying the transpose of a 3x3 rotation matrix to each
/// triple.
/// </summary>
public class TimeSeriesTransformer
{
    /// <summary>
    /// Transforms a collection of 6D time series (3D translation and 3D rotation) to the global coordinate system.
    /// </summary>
    /// <param name="timeSeries"></param>
    /// <param name="transformation"></param>
    public static void TransformTimeSeriesToGlobalCoordinateSystem(List<double[]> timeSeries, double[] transformation)
    {
        // Pre-allocate constant buffers
        Span<double> translationGlobalBuffer = stackalloc double[6];

        // Each array must hold at least six values, translation first and rotation second; both
        // triples use the same matrix.
        for (int i = 0; i < timeSeries.Count; i++)
        {
            // Results go to a separate buffer first, because the matrix product reads all three
            // inputs while it writes its outputs.
            Span<double> ts = timeSeries[i].AsSpan();

            // Translation: R^T * ts[0:3]
            LinearAlgebra.MatVec3x3Transpose(transformation, ts.Slice(0, 3), translationGlobalBuffer.Slice(0, 3));
            // Rotation: R^T * ts[3:6]
            LinearAlgebra.MatVec3x3Transpose(transformation, ts.Slice(3, 3), translationGlobalBuffer.Slice(3));

            // Writes the rotated values back into the caller's array, so the input lists are
            // changed and nothing is returned.
            translationGlobalBuffer.CopyTo(ts);
        }
    }
}
