/*
 * Extrapolates stresses linearly to distance zero from two result points given as distances. The
 * constructor computes the two weights once, and Extrapolate applies them to each key and
 * component. Any key without exactly two arrays stops the whole call with an exception, and
 * GetStressesAt05T is not supported.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public class FatigueExtrapolatorResultPoints : IFatigueExtrapolator
{
    /// <summary>
    /// Weights for the first and second result point, fixed for the lifetime of the object.
    /// </summary>
    private readonly double          _fE1;
    private readonly double          _fE2;

    public FatigueExtrapolatorResultPoints(List<double> resultPoints)
    {
        if (resultPoints.Count == 2)
        {
            // A point at zero is rejected, as are equal or descending distances, which keeps the
            // denominator positive.
            if (0.0 < resultPoints[0] && resultPoints[0] < resultPoints[1])
            {
                // For distances 0.5 and 1.5, _fE1 = 1.5/1.0 = 1.5 and _fE2 = -0.5. The weights
                // always sum to 1.
                _fE1 = resultPoints[1] / (resultPoints[1] - resultPoints[0]);
                _fE2 = 1.0 - _fE1;
            }
            else
            {
                throw new ApplicationException("FatigueExtrapolatorResultPoints - the 2 result points are required to be positive and in strictly ascending order.");
            }
            return;
        }
        throw new ApplicationException("FatigueExtrapolatorResultPoints - exactly 2 result points are required.");
    }

    public SortedDictionary<int, double[]> Extrapolate(SortedDictionary<int, List<double[]>> stressComponents, int numberOfStressComponents = 3)
    {
        SortedDictionary<int,double[]> stressTensor = new SortedDictionary<int, double[]>();
        foreach (KeyValuePair<int, List<double[]>> item in stressComponents)
        {
            // Throwing here abandons the dictionary built so far, so the caller gets no partial
            // result.
            if (item.Value.Count == 2)
            {
                // The three-component path reads indices 0 to 2 directly, so both arrays must hold
                // at least that many values.
                if (numberOfStressComponents == 3)
                    // Fast code does not look neat
                    stressTensor.Add(item.Key, new[]
                    {
                        _fE1 * item.Value[0][0] + _fE2 * item.Value[1][0],
                        _fE1 * item.Value[0][1] + _fE2 * item.Value[1][1],
                        _fE1 * item.Value[0][2] + _fE2 * item.Value[1][2]
                    });
                else
                {
                    // Other counts use a loop; each array must have at least
                    // numberOfStressComponents entries.
                    double[] stresses = new double[numberOfStressComponents];
                    for (int i = 0; i < numberOfStressComponents; i++)
                    {
                        stresses[i] = _fE1 * item.Value[0][i] + _fE2 * item.Value[1][i];
                    }
                    stressTensor.Add(item.Key, stresses);
                }
            }
            else
            {
                throw new ApplicationException("FatigueExtrapolatorResultPoints.Extrapolate - exactly 2 stress components are required.");
            }
        }
        return stressTensor;
    }

    public SortedDictionary<int, double[]> GetStressesAt05T(SortedDictionary<int, List<double[]>> stressComponents, int numberOfStressComponents = 3)
    {
        throw new NotImplementedException("FatigueExtrapolatorResultPoints.GetStressesAt05T");
    }
}
