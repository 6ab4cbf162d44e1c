using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Factory adapter implementing IAngleAssessmentFactory.
    /// </summary>
    public sealed class AngleAssessmentFactory : IAngleAssessmentFactory
    {
        private readonly IAngleAssessmentStrategy _strategy;

        /// <summary>
        /// Initializes a new instance of the <see cref="AngleAssessmentFactory"/> class.
        /// </summary>
        /// <param name="strategy">The assessment strategy.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when strategy is null.</exception>
        public AngleAssessmentFactory(IAngleAssessmentStrategy strategy)
        {
            // Fails at construction so Create never runs without a strategy.
            _strategy = strategy ?? throw new System.ArgumentNullException(nameof(strategy));
        }

        /// <summary>
        /// Creates an angle assessment result by delegating to the underlying strategy.
        /// </summary>
        /// <param name="hotSpotModelId">Hot spot model identification.</param>
        /// <param name="hotSpotPrincipalStressAngles">Accumulated principal-stress angles indexed by result point id.</param>
        /// <param name="hotSpotFinalResults">Accumulated final results indexed by result point id.</param>
        /// <returns>An angle assessment composite result.</returns>
        public IAngleAssessment Create(
            (int, int) hotSpotModelId,
            SortedDictionary<int, IAngleAnalysis> hotSpotPrincipalStressAngles,
            SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults)
        {
            var (angleAnalysisPerResultPoint, log) = _strategy.Assess(
                hotSpotModelId,
                hotSpotPrincipalStressAngles,
                hotSpotFinalResults);

            // The standard-method flag comes from the strategy, not from the assessed data.
            return new AngleAssessment(_strategy.IsStandardMethod, angleAnalysisPerResultPoint, log);
        }
    }
}
