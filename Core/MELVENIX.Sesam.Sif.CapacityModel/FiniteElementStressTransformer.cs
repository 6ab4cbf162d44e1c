/*
 * Applies K-factors to a finite element result, then transforms it according to the (method, area)
 * pair and exposes the outcome as Result. NoAction passes the result through. Extrapolate to End
 * extrapolates to corner stresses, except in the four-node-shell context, where some element types
 * pass through and the rest throw. Extrapolate or Interpolate over Middle/WholeSection go to the
 * surface or middle plane. Any other combination throws. The factory reads action, method and area
 * from an adapter's ResultPointInterpretation.
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using Action = MELVENIX.Sesam.SifApi.Core.CoreDefinitions.Action;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// All work happens in the constructor, so a constructed instance either holds a Result or
    /// construction threw.
    /// </summary>
    public class FiniteElementStressTransformer : IFiniteElementStressTransformer
    {
        /// <summary>
        /// For pass-through branches this is the same object that was handed in, not a transformed
        /// copy.
        /// </summary>
        public IFiniteElementResult Result { get; private set; }

        /// <summary>
        /// Dereferenced only in the extrapolate and interpolate branches; pass-through branches
        /// never touch it.
        /// </summary>
        private readonly IStressTransformationStrategy _strategy;

        /// <summary>
        /// Uses StressTransformationStrategy as the default transformation strategy.
        /// </summary>
        public FiniteElementStressTransformer(Action action,
                                              Method method,
                                              Area area,
                                              IStressTypeKFactor stressTypeKFactor,
                                              List<IResultPointLayer> mandatoryResultPoints,
                                              IFiniteElementResultPoint resultPoint,
                                              IFiniteElementResult finiteElementResult,
                                              SesamCoreContext sesamCoreContext)
            : this(action, method, area, stressTypeKFactor, mandatoryResultPoints,
                   resultPoint, finiteElementResult, sesamCoreContext,
                   new StressTransformationStrategy())
        {}

        /// <summary>
        /// The strategy is stored before Transformer runs because the extrapolate and interpolate
        /// branches call it. K-factors are applied first, so every branch, pass-through included,
        /// works on the result after that call.
        /// </summary>
        public FiniteElementStressTransformer(Action action,
                                              Method method,
                                              Area area,
                                              IStressTypeKFactor stressTypeKFactor,
                                              List<IResultPointLayer> mandatoryResultPoints,
                                              IFiniteElementResultPoint resultPoint,
                                              IFiniteElementResult finiteElementResult,
                                              SesamCoreContext sesamCoreContext,
                                              IStressTransformationStrategy strategy)
        {
            _strategy = strategy;
            finiteElementResult.ApplyKFactorsToStresses(stressTypeKFactor);
            Transformer(mandatoryResultPoints, resultPoint, finiteElementResult,
                        action, method, area, sesamCoreContext);
        }

        private void Transformer(List<IResultPointLayer> mandatoryResultPoints,
                                 IFiniteElementResultPoint resultPoint,
                                 IFiniteElementResult finiteElementResult,
                                 Action action,
                                 Method method,
                                 Area area,
                                 SesamCoreContext sesamCoreContext)
        {
            // Each method accepts only certain areas. For example, NoAction with End, or
            // Interpolate with End, fall to a default that throws ApplicationException naming the
            // area.
            switch (method)
            {
                case Method.NoAction:
                    switch (area)
                    {
                        case Area.Middle:
                        case Area.WholeSection:
                            Result = finiteElementResult;
                            break;
                        default:
                            throw new ApplicationException("FiniteElementStressTransformer.FiniteElementStressTransformer - " +
                                                           "Area = " + area.ToString());
                    }

                    break;

                case Method.Extrapolate:
                    switch (area)
                    {
                        case Area.End:
                            // In the four-node-shell context, End extrapolation is not performed.
                            // Only Fqus, Ftrs, Scts and Scqs results are accepted unchanged; any
                            // other element type throws.
                            if (sesamCoreContext == SesamCoreContext.FourNodeShell)
                            {
                                var elementType = finiteElementResult.Rdpoints.Ieltyp;
                                if (elementType == SesamFiniteElementType.Fqus ||
                                    elementType == SesamFiniteElementType.Ftrs ||
                                    elementType == SesamFiniteElementType.Scts ||
                                    elementType == SesamFiniteElementType.Scqs)
                                {
                                    Result = finiteElementResult;
                                    // This break leaves the inner area switch; the outer switch is
                                    // exited by the break after it.
                                    break;
                                }

                                throw new ApplicationException("FiniteElementStressTransformer.Transformer -- " +
                                                               "Not implemented for element type: " + elementType.ToString());
                            }

                            // Outside the four-node-shell context, corner extrapolation uses the
                            // mandatory result-point layers together with the adapter's result
                            // point.
                            Result = _strategy.ExtrapolateToCornerStresses(mandatoryResultPoints,
                                                                           resultPoint,
                                                                           finiteElementResult);
                            break;

                        case Area.Middle:
                        case Area.WholeSection:
                            Result = _strategy.ExtrapolateToSurface(resultPoint, finiteElementResult);
                            break;

                        default:
                            throw new ApplicationException("FiniteElementStressTransformer.FiniteElementStressTransformer - " +
                                                           "Area = " + area.ToString());
                    }
                    break;
                case Method.Interpolate:
                    switch (area)
                    {
                        case Area.Middle:
                        case Area.WholeSection:
                            // Only the interpolation path uses the action argument.
                            Result = _strategy.InterpolateToMiddlePlane(finiteElementResult, action);
                            break;
                        default:
                            throw new ApplicationException("FiniteElementStressTransformer.FiniteElementStressTransformer - " +
                                                           "Area = " + area.ToString());
                    }

                    break;

                default:
                    // This is ArgumentOutOfRangeException rather than the ApplicationException
                    // thrown for bad areas, so a caller catching only ApplicationException will
                    // not catch an unknown method. With a single string argument the text becomes
                    // the exception's parameter name.
                    throw new ArgumentOutOfRangeException("FiniteElementStressTransformer.FiniteElementStressTransformer - " +
                                                          "Method = " + method.ToString());
            }
        }
    }

    /// <summary>
    /// Implements the factory interface through an explicit member that delegates to the public
    /// static Create, so both entry points build the transformer the same way.
    /// </summary>
    public class FiniteElementStressTransformerFactory : IFiniteElementStressTransformerFactory
    {
        /// <summary>
        /// Splits the adapter's interpretation into action, method and area and passes its
        /// mandatory layers and result point through.
        /// </summary>
        public static IFiniteElementStressTransformer Create(IFiniteElementStressAdapter stressAdapter,
                                                             IStressTypeKFactor stressTypeKFactor,
                                                             IFiniteElementResult finiteElementResult,
                                                             SesamCoreContext sesamCoreContext)
        {
            return new FiniteElementStressTransformer(stressAdapter.ResultPointInterpretation.Action,
                                                      stressAdapter.ResultPointInterpretation.Method,
                                                      stressAdapter.ResultPointInterpretation.Area,
                                                      stressTypeKFactor,
                                                      stressAdapter.MandatoryResultPoints,
                                                      stressAdapter.ResultPoint,
                                                      finiteElementResult,
                                                      sesamCoreContext);
        }

        IFiniteElementStressTransformer IFiniteElementStressTransformerFactory.Create(IFiniteElementStressAdapter stressAdapter,
                                                                                      IStressTypeKFactor stressTypeKFactor,
                                                                                      IFiniteElementResult finiteElementResult,
                                                                                      SesamCoreContext sesamCoreContext)
        {
            return Create(stressAdapter, stressTypeKFactor, finiteElementResult, sesamCoreContext);
        }
    }
}
