using System.Collections.Generic;
using System;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Interpolation of stresses into a result dependent on length.
/// </summary>
public class LevelStressInterpolated : ILevelStressInterpolated
{
    private readonly int _order;

    private readonly double[] _realStressL;

    private readonly double[] _imagStressL;

    private readonly double[] _realStressR;

    private readonly double[] _imagStressR;

    private int _numberOfStressContributionsL;

    private int _numberOfStressContributionsR;

    private double _lengthL;

    private double _lengthR;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="order">Order of stresses</param>
    /// <param name="complex">True if complex stress, otherwise false</param>
    public LevelStressInterpolated(int order, bool complex)
    {
        _order = order;
        _realStressL = new double[order];
        _realStressR = new double[order];
        if (complex)
        {
            _imagStressL = new double[order];
            _imagStressR = new double[order];
        }

        _lengthL = 0.0;
        _lengthR = 0.0;
        _numberOfStressContributionsL = 0;
        _numberOfStressContributionsR = 0;
    }

    /// <summary>
    /// Accumulate stresses
    /// </summary>
    /// <param name="realStress">Real stress values</param> 
    /// <param name="length">Length of element adjacent to end</param> 
    /// <param name="isLeft">True if beam element is at left end in the global coordinate system</param>
    public void AccumulateStress(double[] realStress, double length, bool isLeft)
    {
        if (isLeft)
        {
            _lengthL += length;
            _numberOfStressContributionsL++;
            AccumulateStressToFirstList(_order, _realStressL, realStress);
        }
        else
        {
            _lengthR += length;
            _numberOfStressContributionsR++;
            AccumulateStressToFirstList(_order, _realStressR, realStress);
        }
    }

    /// <summary>
    /// Accumulate complex stresses
    /// </summary>
    /// <param name="realStress">Real stress values</param> 
    /// <param name="imagStress">Imaginary stress values</param>
    /// <param name="length">Length of element adjacent to end</param> 
    /// <param name="isLeft">True if beam element is at left end in the global coordinate system</param>
    public void AccumulateComplexStress(double[] realStress, double[] imagStress, double length, bool isLeft)
    {
        if (isLeft)
        {
            _lengthL += length;
            _numberOfStressContributionsL++;
            AccumulateStressToFirstList(_order, _realStressL, realStress);
            AccumulateStressToFirstList(_order, _imagStressL, imagStress);
        }
        else
        {
            _lengthR += length;
            _numberOfStressContributionsR++;
            AccumulateStressToFirstList(_order, _realStressR, realStress);
            AccumulateStressToFirstList(_order, _imagStressR, imagStress);
        }
    }

    /// <summary>
    /// Interpolates
    /// </summary>
    /// <returns>Interpolated stress values</returns>
    public double[] Interpolate()
    {
        // A side with no contributions is treated as one so the division stays finite; its sums
        // stay zero.
        var n_l = Math.Max(1.0, Convert.ToDouble(_numberOfStressContributionsL));
        var n_r = Math.Max(1.0, Convert.ToDouble(_numberOfStressContributionsR));

        var length_l = _lengthL / n_l;
        var length_r = _lengthR / n_r;

        // Factor is the left share of the total mean length. Example: left mean 2.0 and right mean
        // 6.0 give 0.25, so the result is the left mean plus a quarter of the difference to the
        // right mean. Both lengths zero give NaN. A side with no contributions takes the other side's mean.
        var factor = length_l / (length_l + length_r); 
        if (_numberOfStressContributionsL == 0) factor = 1.0;
        else if (_numberOfStressContributionsR == 0) factor = 0.0;

        if (_order == 3)
        {
            // Averaging each side by its own count before interpolating keeps sides with more
            // elements from outweighing the other.
            return InterpolateOrder3(factor, _realStressL, n_l, _realStressR, n_r);
        }
        else
        {
            return InterpolateOrderN(factor, _realStressL, n_l, _realStressR, n_r);
        }
    }

    /// <summary>
    /// Interpolates complex stresses
    /// </summary>
    /// <returns>Interpolated complex stress values</returns>
    public (double[], double[]) InterpolateComplexStress()
    {
        var n_l = Math.Max(1.0, Convert.ToDouble(_numberOfStressContributionsL));
        var n_r = Math.Max(1.0, Convert.ToDouble(_numberOfStressContributionsR));

        var length_l = _lengthL / n_l;
        var length_r = _lengthR / n_r;

        var factor = length_l / (length_l + length_r);
        if (_numberOfStressContributionsL == 0) factor = 1.0;
        else if (_numberOfStressContributionsR == 0) factor = 0.0;

        if (_order == 3)
        {
            return (InterpolateOrder3(factor, _realStressL, n_l, _realStressR, n_r),
                    InterpolateOrder3(factor, _imagStressL, n_l, _imagStressR, n_r));
        }
        else
        {
            return (InterpolateOrderN(factor, _realStressL, n_l, _realStressR, n_r),
                    InterpolateOrderN(factor, _imagStressL, n_l, _imagStressR, n_r));
        }
    }

    /// <summary>
    /// Accumulate stress for a list
    /// </summary>
    /// <param name="order">Order of stress vector, typical 3 or 6</param>
    /// <param name="firstList">Stress to update</param>
    /// <param name="secndList">Stress to add</param>
    private static void AccumulateStressToFirstList(int order, double[] firstList, double[] secndList)
    {
        if (order == 3)
        {
            firstList[0] +=  secndList[0];
            firstList[1] +=  secndList[1];
            firstList[2] +=  secndList[2];
        }
        else
        {
            // Extra input entries beyond the accumulator length are ignored; shorter input leaves
            // the remaining entries unchanged.
            for (var index = 0; index < Math.Min(firstList.Length, secndList.Length); index++)
            {
                firstList[index] += secndList[index];
            }
        }
    }

    /// <summary>
    /// The "meat" of the interpolation.
    /// </summary>
    /// <param name="factor">Interpolation factor between 0.0 and 1.0</param>
    /// <param name="stressL">Gathered stresses on left side</param>
    /// <param name="numberOfL">Number of elements on left side</param>
    /// <param name="stressR">Gathered stresses on right side</param>
    /// <param name="numberOfR">Number of elements on right side</param>
    /// <returns>The interpolated stress</returns>
    private static double[] InterpolateOrder3(double factor, double[] stressL, double numberOfL, 
        double[] stressR, double numberOfR)
    {
        var stL = new[] { stressL[0] / numberOfL, stressL[1] / numberOfL, stressL[2] / numberOfL };
        var stR = new[] { stressR[0] / numberOfR, stressR[1] / numberOfR, stressR[2] / numberOfR };
        // At factor 0 this returns the left mean and at 1 the right mean.
        return new[] { stL[0] + factor * (stR[0] - stL[0]), stL[1] + factor * (stR[1] - stL[1]), stL[2] + factor * (stR[2] - stL[2]) };
    }

    /// <summary>
    /// The "meat" of the interpolation.
    /// </summary>
    /// <param name="factor">Interpolation factor between 0.0 and 1.0</param>
    /// <param name="stressL">Gathered stresses on left side</param>
    /// <param name="numberOfL">Number of elements on left side</param>
    /// <param name="stressR">Gathered stresses on right side</param>
    /// <param name="numberOfR">Number of elements on right side</param>
    /// <returns>The interpolated stress</returns>
    private static double[] InterpolateOrderN(double factor, double[] stressL, double numberOfL,
        double[] stressR, double numberOfR)
    {
        var stL = new List<double>();
        foreach (var st in stressL)
        {
            stL.Add(st / numberOfL);
        }

        var stR = new List<double>();
        foreach (var st in stressR)
        {
            stR.Add(st / numberOfR);
        }

        var stressI = new List<double>();
        // Loops over the left count; a shorter right array would throw, though both are sized by
        // order.
        for (var i = 0; i < stL.Count; i++)
        {
            stressI.Add(stL[i] + factor * (stR[i] - stL[i]));
        }
        return stressI.ToArray();
    }
}
