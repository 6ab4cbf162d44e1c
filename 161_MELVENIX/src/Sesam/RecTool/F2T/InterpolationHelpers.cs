/*
 * Maps angles into one period starting at ti and sorts them, keeping the permutation back to the
 * original order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.RecTool.F2T
{
    public static class InterpolationHelpers
    {
        public static double GetModuloPeriod(double t, double ti, double period)
        {
            // C# % keeps the sign of the dividend, so period is added before a second %. t=−30,
            // ti=0, period=360 gives 330, and the result always lies in [ti, ti+period).
            return ((t - ti) % period + period) % period + ti;
        }

        public static void GetSortedWithPermutation(out double[] sortedHeadings, out int[] permutation, IEnumerable<double> headings, double ti = 0, double period = 360)
        {
            var headingsModPeriod = headings.Select(X => GetModuloPeriod(X,ti,period)).ToList();
            var rng = Enumerable.Range(0, headingsModPeriod.Count);
            // permutation[k] is the original index of the k-th smallest wrapped value; OrderBy is
            // stable, so ties keep their input order.
            permutation = rng.OrderBy(i => headingsModPeriod[i]).ToArray();
            headingsModPeriod.Sort();

            sortedHeadings = headingsModPeriod.ToArray();
        }
    }
}
