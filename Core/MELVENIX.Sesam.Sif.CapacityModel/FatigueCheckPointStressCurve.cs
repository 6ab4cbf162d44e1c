/*
 * Reads level stresses out at two depths tied to the hot-spot element thickness. For each key and
 * each of three stress components, it fits a curve through three level values placed at fixed
 * abscissas. The constructor fixes both the read-out points and the abscissas.
 * GetStressesAtReadOutPoints transposes the input and leaves fitting and evaluation to curves from
 * FatigueStressCurveFactory.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using System.Collections.Generic;
using System;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public class FatigueCheckPointStressCurve : IFatigueCheckPointStressCurve
  {
    public FatigueCheckPointStressCurve(double elementThicknessAtTheHotSpot, List<FatigueExtrapolateDimension> dimensions)
    {
      // Read-out points are half and one-and-a-half thickness; a thickness of 20 gives 10 and 30.
      if (elementThicknessAtTheHotSpot > 0.0)
      {
        ResultPoints = new List<double>()
        {
          elementThicknessAtTheHotSpot / 2.0,
          elementThicknessAtTheHotSpot + elementThicknessAtTheHotSpot / 2.0
        };
      }
      else
      {
        throw new ApplicationException("FatigueCheckPointStressCurve - The curve cannot be constructed since the hot spot material thickness is equal to zero or less than zero.");
      }
      // Needs at least four dimensions. The first is not used, and the next three give cumulative
      // midpoints, so dimensions x, 10, 10, 10 give abscissas 5, 15 and 25, matched in order to
      // the first three levels.
      if (dimensions.Count > 3)
      {
        _abscissas = new List<double>()
        {
          dimensions[1].Dimension / 2.0,
          dimensions[1].Dimension + dimensions[2].Dimension / 2.0,
          dimensions[1].Dimension + dimensions[2].Dimension + dimensions[3].Dimension / 2.0
        };
      }
      else
      {
        throw new ApplicationException("FatigueCheckPointStressCurve - The curve cannot be constructed as there are less than three abscissa values.");
      }
    }

    public SortedDictionary<int, List<double[]>> GetStressesAtReadOutPoints(SortedDictionary<int, List<double[]>> levelStresses)
    {
      var values = ComputeListOfOrdinates(levelStresses);
      var dictionary = new SortedDictionary<int, List<double[]>>();
      foreach (var item in values)
      {
        // Each key gets its own curve from the shared abscissas and its three component ordinate
        // lists, evaluated at both result points.
        var extrapolatePolynomialV2 = FatigueStressCurveFactory.Create(_abscissas, item.Value);
        var value = extrapolatePolynomialV2.Compute(ResultPoints);
        dictionary.Add(item.Key, value);
      }
      return dictionary;
    }

    public List<double> ResultPoints { get; }

    /// <summary>
    /// Turns each key's per-level stress arrays into per-component lists: levels [a0,a1,a2],
    /// [b0,b1,b2], [c0,c1,c2] become [a0,b0,c0], [a1,b1,c1], [a2,b2,c2]. Only the first three
    /// levels are used. Fewer than three levels, arrays of unequal length, or a length other than 3
    /// throw and fail the whole call.
    /// </summary>
    private static SortedList<int, List<List<double>>> ComputeListOfOrdinates(SortedDictionary<int, List<double[]>> levelStresses)
    {
      SortedList<int, List<List<double>>> ordinates = new SortedList<int, List<List<double>>>();
      foreach (var levelStress in levelStresses)
      {
        if (levelStress.Value.Count > 2)
        {
          int stressesCount = levelStress.Value[0].Length;
          if (stressesCount == levelStress.Value[1].Length && stressesCount == levelStress.Value[2].Length)
          {
            if (stressesCount == 3)
            {
              var ordinate = new List<List<double>>()
              {
                new List<double>() {levelStress.Value[0][0], levelStress.Value[1][0], levelStress.Value[2][0]},
                new List<double>() {levelStress.Value[0][1], levelStress.Value[1][1], levelStress.Value[2][1]},
                new List<double>() {levelStress.Value[0][2], levelStress.Value[1][2], levelStress.Value[2][2]}
              };
              ordinates.Add(levelStress.Key, ordinate);
            }
            else throw new ApplicationException("FatigueCheckPointStressCurve.ComputeListOfOrdinates - The number of stress components must be exactly 3, but was " + stressesCount + ".");
          }
          else throw new ApplicationException("FatigueCheckPointStressCurve.ComputeListOfOrdinates - The curve cannot be constructed as there are uneven number of stress components in the input data structure - levelStresses.");
        }
        else
        {
          throw new ApplicationException("FatigueCheckPointStressCurve.ComputeListOfOrdinates - The curve cannot be constructed as there are less than three ordinate values.");
        }
      }
      return ordinates;
    }

    private readonly List<double> _abscissas;
  }
}
