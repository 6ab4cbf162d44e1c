using MELVENIX.Sesam.SifApi.CapacityModel;
using System;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// A stress object holding a stress value at a "level" hot spot result point.
/// </summary>
public class LevelStress : ILevelStress
{
    private int _numberOfStressResults;

    /// <summary>
    /// The order is 3 for membrane, membrane and bending across the weld + rotated 90 deg.
    /// </summary>
    private readonly int _order;

    /// <summary>
    /// Holding the accumulated real stresses
    /// </summary>
    private readonly double[] _realStress;

    /// <summary>
    /// Holding the accumulated imaginary stresses
    /// </summary>
    private readonly double[] _imagStress;

    /// <summary>
    /// Constructor
    /// </summary>
    public LevelStress(int order, bool complex)
    {
        // The count is shared by real and imaginary parts, so one complex call adds one result,
        // not two.
        _numberOfStressResults = 0;
        _order = order;
        _realStress = new double[order];
        if (complex)
        {
            // Only allocated when complex; calling AccumulateComplexStress or AverageComplexStress
            // on a real-only object fails on the null array.
            _imagStress = new double[order];
        }
    }

    /// <summary>
    /// Accumulate stresses
    /// </summary>
    /// <param name="realStress">Real stress values</param>
    public void AccumulateStress(double[] realStress)
    {
        _numberOfStressResults++;
        // Each call counts as one result however many entries the input has, so averaging divides
        // the sum by the number of calls.
        AccumulateStressToFirstList(_realStress, realStress);   
    }

    /// <summary>
    /// Accumulate complex stresses
    /// </summary>
    /// <param name="realStress">Real stress values</param>
    /// <param name="imagStress">Imaginary stress values</param>
    public void AccumulateComplexStress(double[] realStress, double[] imagStress)
    {
        _numberOfStressResults++;
        AccumulateStressToFirstList(_realStress, realStress);
        AccumulateStressToFirstList(_imagStress, imagStress);
    }

    /// <summary>
    /// Average stress
    /// </summary>
    /// <returns>Averaged stress values</returns>
    public double[] AverageStress()
    {
        return AverageStress(_realStress);
    }

    /// <summary>
    /// Average stress
    /// </summary>
    /// <returns>Averaged complex stress values</returns>
    public (double[], double[]) AverageComplexStress()
    {
        return (AverageStress(_realStress), AverageStress(_imagStress));
    }

    /// <summary>
    /// Accumulate stress for a list
    /// </summary>
    /// <param name="order">Order of stress vector, typical 3 or 6</param>
    /// <param name="firstList">Stress to update</param>
    /// <param name="secndList">Stress to add</param>
    public void AccumulateStressToFirstList(int order, double[] firstList, double[] secndList)
    {
        if (order == 3)
        {
            // Order 3 takes exactly three entries from each array; shorter input throws and extra
            // entries are ignored.
            firstList[0] +=  secndList[0];
            firstList[1] +=  secndList[1];
            firstList[2] +=  secndList[2];
        }
        else
        {
            for (var index = 0; index < Math.Min(firstList.Length, secndList.Length); index++)
            {
                firstList[index] += secndList[index];
            }
        }
    }

    /// <summary>
    /// Average stress of a list
    /// </summary>
    /// <param name="order">Order of stress vector, typical 3 or 6</param>
    /// <param name="numberOfStressResults">Number of stress results used in averaging</param>
    /// <param name="list">The list of stress values to be averaged</param>
    /// <returns>Averaged stress values</returns>
    public double[] AverageStress(int order, int numberOfStressResults, double[] list)
    {
        // With a count of zero every entry divides to NaN or infinity, so callers must accumulate
        // before averaging.
        var n = Convert.ToDouble(numberOfStressResults);
        if (order == 3)
        {
            // Example: sums {30, 60, 90} over 3 results give {10, 20, 30}.
            return new[] { list[0] / n, list[1] / n, list[2] / n };
        }
        else
        {
            var aver = new double[order];
            for (var index = 0; index < order; index++)
            {
                aver[index] = list[index] / n;
            }
            return aver;
        }
    }

    /// <summary>
    /// Accumulates the input stress to the real stress
    /// </summary>
    private void AccumulateStressToFirstList(double[] firstList, double[] secndList)
    {
        if (_order == 3)
        {
            firstList[0] +=  secndList[0];
            firstList[1] +=  secndList[1];
            firstList[2] +=  secndList[2];
        }
        else
        {
            // The bound uses the real array length, which equals the imaginary one since both are
            // sized by order.
            for (var index = 0; index < Math.Min(_realStress.Length, secndList.Length); index++)
            {
                firstList[index] += secndList[index];
            }
        }
    }

    /// <summary>
    /// Average stress
    /// </summary>
    private double[] AverageStress(double[] list)
    {
        // Zero accumulated results yield NaN for zero sums; the counter is never reset, so later
        // accumulations keep averaging in earlier ones.
        var n = Convert.ToDouble(_numberOfStressResults);
        if (_order == 3)
        {
            return new[] { list[0] / n, list[1] / n, list[2] / n };
        }
        else
        {
            var aver = new double[_order];
            for (var index = 0; index < _order; index++)
            {
                aver[index] = list[index] / n;
            }
            return aver;
        }
    }
}
