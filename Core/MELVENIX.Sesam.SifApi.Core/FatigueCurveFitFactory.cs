/*
 * Chooses a curve-fit implementation from a polynomial order and a spline flag; each fit is
 * computed in its constructor, so bad data throws here.
 */
using System;
using System.Globalization;

namespace MELVENIX.Sesam.SifApi.Core;

public static class FatigueCurveFitFactory
{
    public static IFatigueCurveFit Create(IFatigueCurveFitData fatigueCurveFitData, int order = 2,
        bool spline = false)
    {
        switch (order)
        {
            case 2:
            {
                // With spline set, orders 2 and 3 both give the same cubic spline over all points;
                // otherwise order 2 needs exactly three points and order 3 four.
                if (spline)
                {
                    return new FatigueCubicSplineFit(fatigueCurveFitData);
                }

                return new FatigueCurveFit2(fatigueCurveFitData);
            }
            case 3:
            {
                if (spline)
                {
                    return new FatigueCubicSplineFit(fatigueCurveFitData);
                }

                return new FatigueCurveFit3(fatigueCurveFitData);
            }
            // Any order other than 2 or 3 throws, even when spline is requested.
            default:
            {
                throw new NotImplementedException("FatigueCurveFitFactory - Not implemented order = " +
                                                  order.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
