/*
 * Works on one pair of lower and upper result points at a time. It averages them onto the middle
 * plane, or pushes them out to the surfaces using the first entry of an extrapolation matrix.
 * Arrays are changed in place: interpolation writes into the lower point, extrapolation into both
 * points, and the same objects are returned. For thick-shell element types with more than three
 * values, only the first three values follow the general rule and the remaining ones are handled
 * separately.
 */
using System;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using Action = MELVENIX.Sesam.SifApi.Core.CoreDefinitions.Action;

namespace MELVENIX.Sesam.Sif.Engineering
{
    public static class EngineeringStressAdaptor
    {
        /// <summary>
        /// Checks only tex[0] and tex[3] against 1 within 1e-7, so tex must hold at least four
        /// entries; the other entries are not examined.
        /// </summary>
        public static bool IsIdentity(double[] tex)
        {
            if (Math.Abs(tex[0] - 1.0) < 0.0000001 && Math.Abs(tex[3] - 1.0) < 0.0000001)
            {
                return true;
            }
            return false;
        }
        public static PairList<double> InterpolateToMiddlePlane(PairList<double> lower, PairList<double> upper, CoreDefinitions.SesamFiniteElementType elementType, Action action)
        {
            // The thick-shell path is taken only when both points carry more than three values;
            // otherwise every value is averaged.
            if (CoreDefinitions.Is2DElementThickShell(elementType) && lower.ListA.Length > 3 && upper.ListA.Length > 3)
            {
                return InterpolateToMiddlePlaneThickShell(lower, upper, action);
            }
            // Each lower value becomes the mean of the pair, for example 10 and 20 give 15. upper
            // must be at least as long as lower.
            for (int i = 0; i < lower.ListA.Length; i++)
            {
                lower.ListA[i] = 0.5 * (lower.ListA[i] + upper.ListA[i]);
            }
            // ListB is averaged only when both points have it set; otherwise the lower point's
            // ListB is left as it was.
            if (lower.IsListBSet && upper.IsListBSet)
            {
                for (int i = 0; i < lower.ListB.Length; i++)
                {
                    lower.ListB[i] = 0.5 * (lower.ListB[i] + upper.ListB[i]);
                }
            }
            return lower;
        }
        private static PairList<double> InterpolateToMiddlePlaneThickShell(PairList<double> lower, PairList<double> upper, Action action)
        {
            Interpolate(lower.ListA, upper.ListA, action);
            if (lower.IsListBSet && upper.IsListBSet)
            {
                Interpolate(lower.ListB, upper.ListB, action);
            }
            return lower;
        }
        /// <summary>
        /// The first three values are always averaged, and this happens before the action is
        /// checked. An illegal action therefore throws after those three values have already been
        /// changed.
        /// </summary>
        private static void Interpolate(double[] lower, double[] upper, Action action)
        {
            for (int i = 0; i < 3; i++)
            {
                lower[i] = 0.5 * (lower[i] + upper[i]);
            }
            // For CheckElementStresses, values from index 3 on are zeroed. For SetElementResults,
            // they become 0.75 times the sum of the pair, so 2 and 4 give 4.5.
            switch (action)
            {
                case Action.CheckElementStresses:
                    for (int i = 3; i < lower.Length; i++)
                    {
                        lower[i] = 0.0;
                    }
                    break;
                case Action.SetElementResults:
                    for (int i = 3; i < lower.Length; i++)
                    {
                        lower[i] = 0.75 * (lower[i] + upper[i]);
                    }
                    break;
                default:
                    throw new ApplicationException("EngineeringStressAdaptor.InterpolateToMiddlePlaneThickShell -- illegal action = " + action.ToString());
            }
        }
        public static (PairList<double> lowerExtrapolatedResult, PairList<double> upperExtrapolatedResult) ExtrapolateToSurface(PairList<double> lower, PairList<double> upper, double[] tex, SesamFiniteElementType elementType)
        {
            // An identity matrix leaves both points untouched.
            if (IsIdentity(tex))
            {
                return (lower, upper);
            }
            if (CoreDefinitions.Is2DElementThickShell(elementType) && lower.ListA.Length > 3 && upper.ListA.Length > 3)
            {
                return ExtrapolateToSurfaceThickShell(lower, upper, tex);
            }
            // In the general path, ListB is extrapolated whenever the lower point has it set; the
            // upper point's flag is not checked.
            Extrapolate(lower.ListA, upper.ListA, tex, lower.ListA.Length);
            if (lower.IsListBSet)
            {
                Extrapolate(lower.ListB, upper.ListB, tex, lower.ListB.Length);
            }
            return (lower, upper);
        }
        /// <summary>
        /// Extrapolates the first three values of both points and sets every later value to zero in
        /// both, for ListA and, when set, ListB.
        /// </summary>
        private static (PairList<double> lowerExtrapolatedResult, PairList<double> upperExtrapolatedResult) ExtrapolateToSurfaceThickShell(PairList<double> lower, PairList<double> upper, double[] tex)
        {
            Extrapolate(lower.ListA, upper.ListA, tex, 3);
            for (int i = 3; i < lower.ListA.Length; i++)
            {
                lower.ListA[i] = 0.0;
                upper.ListA[i] = 0.0;
            }
            if (lower.IsListBSet)
            {
                Extrapolate(lower.ListB, upper.ListB, tex, 3);
                for (int i = 3; i < lower.ListB.Length; i++)
                {
                    lower.ListB[i] = 0.0;
                    upper.ListB[i] = 0.0;
                }
            }
            return (lower, upper);
        }
        /// <summary>
        /// Only tex[0] is used. Each value pair is split into its mean and half its difference, the
        /// half difference is scaled by tex[0], and the two are recombined. Example: lower 10,
        /// upper 20 and tex[0] = 2 give a mean of 15 and a scaled half difference of 10, so lower
        /// becomes 5 and upper 25. With tex[0] = 1 both values stay the same.
        /// </summary>
        private static void Extrapolate(double[] lowerList, double[] upperList, double[] tex, int listLength)
        {
            for (int i = 0; i < listLength; i++)
            {
                double middle = 0.5 * (lowerList[i] + upperList[i]);
                double top = 0.5 * (upperList[i] - lowerList[i]) * tex[0];
                lowerList[i] = middle - top;
                upperList[i] = middle + top;
            }
        }
    }
}
