/*
 * Extrapolates per-key stress arrays by weighting the first two arrays of each key with factors
 * derived from Dimensions entries 1 and 2. GetStressesAt05T instead returns the first array of
 * each key unchanged.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public class FatigueExtrapolator : IFatigueExtrapolator
{
    private readonly double _l;
    private readonly double _l2;

    public FatigueExtrapolator(IFatigueExtrapolateData fatigueExtrapolateData)
    {
        // Example: a = 2 and b = 4 give _l = 4 and _l2 = 3, so Extrapolate weights the first array
        // by 4/3 and the second by -1/3. The weights always sum to 1, which is straight-line
        // extrapolation to zero from distances a/2 and _l.
        double a = fatigueExtrapolateData.Dimensions[1].Dimension;
        double b = fatigueExtrapolateData.Dimensions[2].Dimension;
        _l           = a + b / 2.0;
        _l2          = _l - a / 2.0;
    }

    public SortedDictionary<int, double[]> Extrapolate(SortedDictionary<int, List<double[]>> stressComponents, int numberOfStressComponents = 3)
    {
        SortedDictionary<int, double[]> stressTensor = new SortedDictionary<int, double[]>();
        foreach (KeyValuePair<int, List<double[]>> item in stressComponents)
        {
            // Arrays after the second get a weight of 0.0, and an empty list yields an all-zero
            // array. An array longer than numberOfStressComponents throws
            // IndexOutOfRangeException.
            int count = 0;
            double[] scaledStresses = new double[numberOfStressComponents];
            foreach (double[] stresses in item.Value)
            {
                double scale =  0.0;
                if(0 == count)
                {
                    scale = _l / _l2;
                } else if (1 == count)
                {
                    scale = (_l2 - _l) / _l2;
                } 
                int i = 0;
                foreach (double v in stresses)
                {
                    scaledStresses[i++] += scale * v;
                }
                count++;
            }
            
            stressTensor.Add(item.Key, scaledStresses);
        }
        return stressTensor;
    }

    public SortedDictionary<int, double[]> GetStressesAt05T(SortedDictionary<int, List<double[]>> stressComponents, int numberOfStressComponents = 3)
    {
        SortedDictionary<int, double[]> stressTensor = new SortedDictionary<int, double[]>();
        foreach (KeyValuePair<int, List<double[]>> element in stressComponents)
        {
            // The first array itself is stored, not a copy, and an empty list makes First throw.
            stressTensor.Add(element.Key, element.Value.First());
        }
        return stressTensor;
    }
}
