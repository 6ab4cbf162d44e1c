using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Factory for creating <see cref="IDamageClassificationAssessment"/> instances.
    /// </summary>
    public interface IDamageClassificationAssessmentFactory
    {
        /// <summary>
        /// Creates a damage classification assessment from angle analysis results and
        /// the SN-curve sector selector.
        /// </summary>
        IDamageClassificationAssessment Create(
            (int modelNumber, int patchTypeCode) hotSpotModelId,
            IAngleAssessment angleAssessment,
            ISnCurveSectorSelector snCurveSectorSelector);

        /// <summary>
        /// Creates a damage classification assessment with optional §3.8 pre-computed results
        /// (shear-normal ratios and direction change criterion).
        /// </summary>
        IDamageClassificationAssessment Create(
            (int modelNumber, int patchTypeCode) hotSpotModelId,
            IAngleAssessment angleAssessment,
            ISnCurveSectorSelector snCurveSectorSelector,
            IReadOnlyDictionary<int, ShearNormalRatioResult> shearNormalRatios,
            IReadOnlyDictionary<int, DirectionChangeCriterionResult> directionChangeResults);
    }
}
