/*
 * Chooses the rainflow cycle count accumulator implementation for hot spot and finite element
 * fatigue checks. The hot spot overload dispatches on the effective stress method. The element
 * overload always builds the element accumulator with its default strategy.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public static class RainflowCycleCountAccumulatorFactory
    {
        public static IRainflowCycleCountAccumulator Create(
            int numberOfResultPoints,
            SesamFatigueHotSpotEffectiveStressMethod effectiveStressMethod,
            AssociatedStressRangeMethod associatedStressRangeMethod,
            SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod =
                                    SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.SIGMH)
        {
            // SIGM4341MARS ignores the multi-direction method. CF12 uses it, defaulting to SIGMH,
            // which creates only the SIGM3 counter. Any other effective stress method throws
            // ApplicationException.
            switch (effectiveStressMethod)
            {
                case SesamFatigueHotSpotEffectiveStressMethod.SIGM4341MARS:
                    return new RainflowCycleCountAccumulatorS4341(numberOfResultPoints, associatedStressRangeMethod);

                case SesamFatigueHotSpotEffectiveStressMethod.CF12:
                    return new RainflowCycleCountAccumulatorCF12(numberOfResultPoints, associatedStressRangeMethod,
                                                                 sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod);
                default:
                    throw new System.ApplicationException("RainflowCycleCountAccumulatorFactory.Create -- Unknown effective stress method: " +
                                        effectiveStressMethod.ToString());
            }
        }

        /// <summary>
        /// Factory method for creating a rainflow cycle count accumulator for a finite element model.
        /// </summary>
        /// <param name="numberOfResultPoints">The number of result points.</param>
        /// <param name="elementType">The finite element type.</param>
        /// <param name="sesamFatigueCheckPointElementMethod">The element method used.</param>
        /// <returns>An instance of a rainflow cycle count accumulator.</returns>
        public static IRainflowCycleCountElementAccumulator Create(
            int numberOfResultPoints,
            SesamFiniteElementType elementType,
            SesamFatigueCheckPointElementMethod sesamFatigueCheckPointElementMethod)
        {
            // No strategy is passed, so the accumulator builds one from the element method.
            return new RainflowCycleCountAccumulatorElement(numberOfResultPoints,
                elementType, sesamFatigueCheckPointElementMethod);
        }
    }
}
