/*
 * Linear interpolation on a circular axis. The abscissae are wrapped and sorted once at
 * construction, and a lookup finds the two neighbouring points, wrapping across the gap between
 * the last point and the first plus one period. The returned indices refer to the caller's
 * original order through the permutation, so weights can be applied to any array kept in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.RecTool.F2T
{
    public class InterpolationPeriodic
    {
        private readonly double[] x;
        private readonly double[] y;
        private readonly double ti;
        private readonly double period;
        /// <summary>
        /// Maps each sorted position to its index in the input order.
        /// </summary>
        private readonly int[] permutationVector;

        public InterpolationPeriodic(IEnumerable<double> x, IEnumerable<double> y, double ti, double period)
        {
            this.ti = ti;
            this.period = period;
            
            InterpolationHelpers.GetSortedWithPermutation(out this.x, out permutationVector, x, this.ti, this.period);
            // y stays in input order, which matches the permuted indices used in GetValueAt.
            this.y = y != null ? y.ToArray() : null;
        }

        public double GetValueAt(double t)
        {
            if (y == null)
            {
                throw new Exception("No y-values provided.");
            }
            
            double res = 0;

            var indexW = GetIndicesAndWeights(t);
            
            res += y[indexW.Item1.index] * indexW.Item1.weight;
            res += y[indexW.Item2.index] * indexW.Item2.weight;

            return res;
        }

        public ((int index,double weight), (int index, double weight)) GetIndicesAndWeights(double t)
        {
            double tmod = InterpolationHelpers.GetModuloPeriod(t, ti, period);
            int lowerInd = Array.BinarySearch(x, tmod);

            // An exact hit returns the same index twice with weights 1 and 0.
            if (lowerInd >= 0)
            {
                return ((permutationVector[lowerInd], 1.0), (permutationVector[lowerInd], 0));
            }

            lowerInd = ~lowerInd;

            double xdif;
            double ydif;
            double weight;

            // Below the first point the value lies in the wrap-around interval. With x={10,350},
            // period 360 and t=0, the gap is 20 and the offset from 350 is 10, so each point gets
            // weight 0.5.
            if (lowerInd == 0)
            {
                xdif = x.First() + period - x.Last();
                ydif = tmod - x.Last() + period;
                weight = ydif / xdif;
                return SwapIndicesAccordingToConvention(((permutationVector[x.Length - 1],1 - weight),
                                                         (permutationVector[0],weight)));

            }
            // Above the last point, for example t=355 with the same grid, the offset 5 over the
            // gap 20 gives 0.25 to the point at 10 and 0.75 to the point at 350.
            if (lowerInd >= x.Length)
            {
                xdif = x.First() + period - x.Last();
                ydif = tmod - x.Last();
                weight = ydif / xdif;
                return SwapIndicesAccordingToConvention(((permutationVector[x.Length - 1], 1 - weight),
                                                         (permutationVector[0], weight)));
            }

            // y = a * (x - x0) + y0
            // a = (y1-y0)/(x1-x0)

            double x0 = x[lowerInd - 1];
            double x1 = x[lowerInd];

            double value = tmod - x0;
            xdif = x1 - x0;
            weight = value / xdif;

            
            return SwapIndicesAccordingToConvention((
                                                       (permutationVector[lowerInd-1], 1-weight), 
                                                       (permutationVector[lowerInd], weight)
                                                       ));
        }

        /// <summary>
        /// Swaps the two entries when needed so the smaller index comes first, keeping each weight
        /// with its own index.
        /// </summary>
        private ((int index, double weight), (int index, double weight)) SwapIndicesAccordingToConvention(
            ((int index, double weight), (int index, double weight)) original)
        {
            //Ideally, we'd always want the first index to be smaller than the second.
            if (original.Item1.index > original.Item2.index)
            {
                return (original.Item2, original.Item1);
            }
            return original;
        }
    }
}
