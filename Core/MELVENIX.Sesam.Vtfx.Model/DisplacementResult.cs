// A node's displacements for the VTFx results writers (ResultsWriter, ResultsBlockCreator, DisplacementReader).
namespace MELVENIX.Sesam.Vtfx.Model;

/// <summary>
/// The six displacement components (X, Y, Z, Rx, Ry, Rz) of one node; complex results are held as
/// their magnitudes.
/// </summary>
public struct DisplacementResult
{
    private readonly float[] values;

    public DisplacementResult(int nodeIndex, float x, float y, float z, float rx, float ry, float rz)
    {
        NodeIndex = nodeIndex;
        values = [x, y, z, rx, ry, rz];
    }

    public DisplacementResult(int nodeIndex, bool isComplex, double[] real, double[] imag)
    {
        NodeIndex = nodeIndex;
        values = new float[6];
        for (var i = 0; i < 6 && i < real.Length; i++)
            values[i] = (float)(isComplex ? Math.Sqrt(real[i] * real[i] + imag[i] * imag[i]) : real[i]);
    }

    public int NodeIndex { get; }

    /// <summary>A node that has no displacement.</summary>
    public static DisplacementResult Empty() => default;

    public bool IsEmpty => values == null;

    public double GetValueByIndex(int index) => values[index];

    /// <summary>Adds factor times the other node's displacement.</summary>
    public void AddDisplacement(DisplacementResult other, float factor)
    {
        for (var i = 0; i < 6; i++)
            values[i] += factor * other.values[i];
    }

    /// <summary>The translations X, Y and Z, the three values a displacement block holds per node.</summary>
    public IEnumerable<float> ToDisplacementBlockValues() => values.Take(3);
}
