/*
 * Moves stresses from the two layers of result points out to the element surfaces. Results is read
 * as a first half and a second half, with entry i paired with entry i + N/2. Each pair is handed
 * to EngineeringStressAdaptor.ExtrapolateToSurface, and the outputs are reassembled first half
 * then second half into result.Results. The same result object is modified and returned.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Engineering
{
    public static class EngineeringExtrapolation
    {
        public static IFiniteElementResult ExtrapolateToSurface(IFiniteElementResultPoint resultPoint, IFiniteElementResult result)
        {
            result.ComputeTexMex();
            double[] tex = result.ExtrapolationMatrixToSurface();
            // The identity test comes before the null check on resultPoint, so a null resultPoint
            // is accepted whenever the surface matrix is the identity. In that case the result is
            // returned unchanged.
            if (EngineeringStressAdaptor.IsIdentity(tex))
            {
                return result;
            }

            if (resultPoint == null)
            {
                throw new ApplicationException("FiniteElementStressTransformerExtrapolation.ExtrapolateToSurface - Element result points are not set -- element type = " + result.Rdpoints.Ieltyp.ToString());
            }
            // An odd count throws. A count of zero passes and yields an empty Results.
            if (result.Results.Count % 2 != 0)
            {
                throw new ApplicationException("FiniteElementStressTransformerExtrapolation.ExtrapolateToSurface - The number of result points is not the same in all layers -- element type = " + result.Rdpoints.Ieltyp.ToString());
            }
            return ExtrapolateToSurface(result.Rdpoints.Ieltyp, tex, result);
        }
        /// <summary>
        /// This overload does not check the count itself and relies on an even number of entries,
        /// as checked by the overload above.
        /// </summary>
        public static IFiniteElementResult ExtrapolateToSurface(SesamFiniteElementType elementType, double[] tex, IFiniteElementResult result)
        {
            int numberOfResultsPoints_2 = result.Results.Count / 2;
            List<PairList<double>> lower = new List<PairList<double>>();
            List<PairList<double>> upper = new List<PairList<double>>();
            for (int i = 0; i < numberOfResultsPoints_2; i++)
            {
                PairList<double> lowerResult = result.Results[i];
                PairList<double> upperResult = result.Results[i + numberOfResultsPoints_2];
                (PairList<double> lowerExtrapolatedResult, PairList<double> upperExtrapolatedResult) extrapolatedResult = EngineeringStressAdaptor.ExtrapolateToSurface(lowerResult, upperResult, tex, elementType);
                PairList<double> lowerExtrapolated = extrapolatedResult.lowerExtrapolatedResult;
                PairList<double> upperExtrapolated = extrapolatedResult.upperExtrapolatedResult;
                lower.Add(lowerExtrapolated);
                upper.Add(upperExtrapolated);
            }
            List<PairList<double>> stresses = new List<PairList<double>>();
            stresses.AddRange(lower);
            stresses.AddRange(upper);

            result.Results = stresses;
            return result;
        }
    }
}
