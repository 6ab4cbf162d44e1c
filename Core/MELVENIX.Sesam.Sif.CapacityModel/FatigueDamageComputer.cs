/*
 * Computes fatigue damage per unit of time history length. It sums cycle counts times the scaled
 * stress range raised to the exponent of the S-N curve segment each range falls in. The
 * constructor accepts only specifications that also expose the compute constants. FatigueDamage
 * then dispatches on curve type 1, 2 or 3 to a sum over one, two or three segments.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using System.Collections.Generic;
using System;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public class FatigueDamageComputer : IFatigueDamageComputer
  {
    /// <summary>
    /// A specification that does not implement the compute interface fails here rather than at
    /// damage time.
    /// </summary>
    public FatigueDamageComputer(ISnCurveSpecification snCurveSpecification, double timeHistoryLength, double stressModificationFactor)
    {
      if (snCurveSpecification is ISnCurveComputeSpecification)
      {
        _snCurveType = snCurveSpecification.SnCurveType;
        _snCurveComputeSpecification = (ISnCurveComputeSpecification)snCurveSpecification;
        _timeHistoryLength = timeHistoryLength;
        _stressModificationFactor = stressModificationFactor;
      }
      else
      {
        throw new ApplicationException("FatigueDamageComputer.FatigueDamageComputer -- Input to ctor does not implement ISnCurveComputeSpecification");
      }
    }

    /// <summary>
    /// Each cycle is read as (count, stress range), and an unknown curve type throws; an empty list
    /// sums to zero.
    /// </summary>
    public double FatigueDamage(List<(double, double)> cycles)
    {
      switch (_snCurveType)
      {
        case 1:
          return ComputeFatigueDamageType_1(cycles);
        case 2:
          return ComputeFatigueDamageType_2(cycles);
        case 3:
          return ComputeFatigueDamageType_3(cycles);
        default:
          throw new ApplicationException("FatigueDamageComputer.FatigueDamageComputer -- Unknown SN-Curve type == " + _snCurveType.ToString(CultureInfo.InvariantCulture));
      }
    }

    /// <summary>
    /// Ranges are scaled by the modification factor before the cut-off test, and ranges below the
    /// cut-off add nothing. Example: count 2, range 100, factor 1, Cm0 3 and CLogA0 12 give
    /// 2x10^6/10^12 = 2x10^-6, and a history length of 10 gives 2x10^-7.
    /// </summary>
    private double ComputeFatigueDamageType_1(List<(double, double)> cycles)
    {
      double rangeContribution = 0.0;
      foreach (var cycle in cycles)
      {
        double count = cycle.Item1;
        double stressRange = cycle.Item2 * _stressModificationFactor;
        if (stressRange >= _snCurveComputeSpecification.CutOffStress)
        {
          rangeContribution += count * Math.Pow(stressRange, _snCurveComputeSpecification.Cm0);
        }
      }
      double damage = (1.0 / _timeHistoryLength) * (rangeContribution / Math.Pow(10.0, _snCurveComputeSpecification.CLogA0));
      return damage;
    }

    private double ComputeFatigueDamageType_2(List<(double, double)> cycles)
    {
      double rangeContribution0 = 0.0;
      double rangeContribution1 = 0.0;

      foreach (var cycle in cycles)
      {
        double count = cycle.Item1;
        double stressRange = cycle.Item2 * _stressModificationFactor;
        // Ranges strictly above CS0 use the first segment. A range equal to CS0 falls to the
        // second, which counts only ranges at or above the cut-off.
        if (stressRange > _snCurveComputeSpecification.CS0)
        {
          rangeContribution0 += count * Math.Pow(stressRange, _snCurveComputeSpecification.Cm0);
        }
        else if (stressRange >= _snCurveComputeSpecification.CutOffStress)
        {
          rangeContribution1 += count * Math.Pow(stressRange, _snCurveComputeSpecification.Cm1);
        }
      }
      return (1.0 / _timeHistoryLength) * (rangeContribution0 / Math.Pow(10.0, _snCurveComputeSpecification.CLogA0) +
                                         rangeContribution1 / Math.Pow(10.0, _snCurveComputeSpecification.CLogA1));
    }

    /// <summary>
    /// Segments split at CS0 and CS1: above CS0 is the first, above CS1 up to and including CS0 is
    /// the second, and from the cut-off up to and including CS1 is the third. Anything else adds
    /// nothing.
    /// </summary>
    private double ComputeFatigueDamageType_3(List<(double, double)> cycles)
    {
      double rangeContribution0 = 0.0;
      double rangeContribution1 = 0.0;
      double rangeContribution2 = 0.0;

      foreach (var cycle in cycles)
      {
        double count = cycle.Item1;
        double stressRange = cycle.Item2 * _stressModificationFactor;
        if (stressRange > _snCurveComputeSpecification.CS0)
        {
          rangeContribution0 += count * Math.Pow(stressRange, _snCurveComputeSpecification.Cm0);
        }
        else if (stressRange <= _snCurveComputeSpecification.CS0 && stressRange > _snCurveComputeSpecification.CS1)
        {
          rangeContribution1 += count * Math.Pow(stressRange, _snCurveComputeSpecification.Cm1);
        }
        else if (stressRange >= _snCurveComputeSpecification.CutOffStress)
        {
          rangeContribution2 += count * Math.Pow(stressRange, _snCurveComputeSpecification.Cm2);
        }
      }
      return (1.0 / _timeHistoryLength) * (rangeContribution0 / Math.Pow(10.0, _snCurveComputeSpecification.CLogA0) +
                                         rangeContribution1 / Math.Pow(10.0, _snCurveComputeSpecification.CLogA1) +
                                         rangeContribution2 / Math.Pow(10.0, _snCurveComputeSpecification.CLogA2));
    }

    private readonly ISnCurveComputeSpecification _snCurveComputeSpecification;
    private readonly int _snCurveType;
    private readonly double _timeHistoryLength;
    private readonly double _stressModificationFactor;
  }
}
