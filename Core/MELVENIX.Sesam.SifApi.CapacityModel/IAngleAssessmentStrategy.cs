using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Strategy interface for degree direction assessment.
    /// Implementations compute angle analysis and assess finite element methods.
    /// </summary>
    /// <remarks>
    /// One strategy type per HSM validation context. The C203 standard strategy handles solid models,
    /// while the literal HSM strategy handles FEA explanation and older Python-compatible paths.
    /// </remarks>
    public interface IAngleAssessmentStrategy
    {
        /// <summary>
        /// Indicates whether this method's semantics are primarily direction (true),
        /// or more about the principal stress value hierarchy (false).
        /// The standard method (ie. not vector directions).
        /// </summary>
        bool IsStandardMethod { get; }

        /// <summary>
        /// Process the input angle analysis and return the assessed angle analysis
        /// and the assessment log.
        /// </summary>
        /// <param name="hotSpotModelId">Hot spot model id, eg. Hot spot line.</param>
        /// <param name="hotSpotPrincipalStressAngles">Input and potentially assesed Dictionary of result point with angle accumulators.</param>
        /// <param name="hotSpotFinalResults">List of finite element stress results.
        /// <remarks>This parameter may be required for python compatible calculations.</remarks>
        /// </param>
        /// <returns>
        /// Tuple of (angleAnalysis: dictionary of result stressIndex to angle accumulator,
        /// assessment: list of log messages).
        /// </returns>
        (SortedDictionary<int, IAngleAnalysis>, IReadOnlyList<string>) Assess(
            (int, int) hotSpotModelId,
            SortedDictionary<int, IAngleAnalysis> hotSpotPrincipalStressAngles,
            SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults
        );
    }
}
