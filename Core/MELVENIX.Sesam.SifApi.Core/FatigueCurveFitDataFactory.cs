/*
 * Wraps abscissa and ordinate lists in a FatigueCurveFitData, passing the same list references on
 * without checks.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public static class FatigueCurveFitDataFactory
{
    public static IFatigueCurveFitData Create(List<double> abscissas, List<double> ordinates)
    {
        return new FatigueCurveFitData(abscissas, ordinates);
    }
}
