using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Factory for creating <see cref="IAngleAssessment"/> instances from HSM angle analysis data.
    /// </summary>
    public interface IAngleAssessmentFactory
    {
        /// <summary>
        /// Creates an angle assessment given the angle per result point and the assessment log.
        /// </summary>
        IAngleAssessment Create(
            (int, int) hotSpotModelId,
            SortedDictionary<int, IAngleAnalysis> hotSpotPrincipalStressAngles,
            SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults);
    }
}
