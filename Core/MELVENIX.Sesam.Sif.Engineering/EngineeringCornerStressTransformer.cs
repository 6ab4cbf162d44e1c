/*
 * Extrapolates element stresses to the corner nodes. The public entry point first checks three
 * things: the element supports extrapolation to nodes, there are exactly two mandatory result
 * point layers, and both layers hold the same number of points. ExtrapolateStresses then
 * extrapolates the results to the surfaces, packs the mandatory points into a matrix column by
 * column, multiplies it by the corner-node extrapolation matrix, and unpacks the product into
 * result.Results. The given result object is modified and returned.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.Engineering
{
    public static class EngineeringCornerStressTransformer
    {
        public static IFiniteElementResult ExtrapolateStressesToCornerStresses(List<IResultPointLayer> mandatoryResultPoints, IFiniteElementResultPoint resultPoint, IFiniteElementResult result)
        {
            // The checks run in a fixed order, and each failure throws ApplicationException naming
            // the element type. The last throw is reached only when the element does not support
            // extrapolation to nodes.
            if (result.Rdielcor.ElementSupportExtrapolationToNodes())
            {
                if (mandatoryResultPoints.Count == 2)
                {
                    if (mandatoryResultPoints[0].NumberOfResultPoint == mandatoryResultPoints[1].NumberOfResultPoint)
                    {
                        IFiniteElementResult finiteElementResult;
                        finiteElementResult = ExtrapolateStresses(mandatoryResultPoints, resultPoint, result);
                        return finiteElementResult;
                    }
                    else
                        throw new ApplicationException("EngineeringCornerStressTransformer.ExtrapolateStressesToCornerStresses - The number of result points in each layer of the mandatory result point layers must be equal -- for element type = " + result.Rdpoints.Ieltyp.ToString() +
                                                       ", the number of result points in lower layer = " + mandatoryResultPoints[0].NumberOfResultPoint.ToString(CultureInfo.InvariantCulture) +
                                                       ", the number of result points in upper layer = " + mandatoryResultPoints[1].NumberOfResultPoint.ToString(CultureInfo.InvariantCulture));
                }
                else
                    throw new ApplicationException("EngineeringCornerStressTransformer.ExtrapolateStressesToCornerStresses - Mandatory result points don't exist -- element type = " + result.Rdpoints.Ieltyp.ToString());

            }
            throw new ApplicationException("EngineeringCornerStressTransformer.ExtrapolateStressesToCornerStresses - Element does not support extrapolation of stresses to nodes -- element type = " + result.Rdpoints.Ieltyp.ToString());
        }
        public static IFiniteElementResult ExtrapolateStresses(List<IResultPointLayer> mandatoryResultPoints, IFiniteElementResultPoint resultPoint, IFiniteElementResult result)
        {
            // The corner matrix and its order are fetched before the null check on resultPoint, so
            // ComputeTex runs even when the method then throws.
            result.ComputeTex();
            double[] ext = result.ExtrapolationMatrixToCornerNodes();
            int extOrder = result.ExtrapolationMatrixOrder();

            // ExtrapolateStresses is public and can be called without the layer checks above; this
            // is its own guard against missing result points.
            if (resultPoint == null)
            {
                throw new ApplicationException("EngineeringCornerStressTransformer.ExtrapolateStressesToCornerStresses - Element result points are not set -- element type = " + result.Rdpoints.Ieltyp.ToString());
            }
            IFiniteElementResult extrapolatedResult;
            // The surface extrapolation returns the same object it is given, so extrapolatedResult
            // and result share one Results list. The assignment at the end replaces those surface
            // values with the nodal ones.
            extrapolatedResult = EngineeringExtrapolation.ExtrapolateToSurface(resultPoint, result);
            double[] stressMat;
            int nipFirst;
            // nipFirst is set by the packing call and passed to both the multiplication and the
            // unpacking, so all three agree on the matrix layout.
            stressMat = EngineeringStressArrayAdaptor.MandatoryStressesToStressMatrixColByCol(mandatoryResultPoints, extrapolatedResult, out nipFirst);
            double[] extStress;
            extStress = Extrapolation.TexTimesStress(extOrder, nipFirst, ext, stressMat);
            int numberOfComponents = result.Components.Count;
            // numberOfComponents comes from Components, which this method does not change, so each
            // nodal result is split into the same number of components as the input.
            result.Results = EngineeringStressArrayAdaptor.NodalStressMatrixColByColToStressResult(extOrder, nipFirst, extStress, numberOfComponents);
            return result;
        }
    }
}
