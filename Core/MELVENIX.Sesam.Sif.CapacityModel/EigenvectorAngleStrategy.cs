using MELVENIX.Sesam.SifApi.CapacityModel;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Default hot spot principal stress angle assessment strategy that corrects eigenvector
    /// 180° flips across load cases.
    /// Delegates to <see cref="EigenvectorFlipCorrector"/> for the actual correction logic.
    /// </summary>
    public sealed class EigenvectorAngleStrategy : IAngleAssessmentStrategy
    {
        /// <inheritdoc/>
        public bool IsStandardMethod => true;

        /// <inheritdoc/>
        public (SortedDictionary<int, IAngleAnalysis>, IReadOnlyList<string>) Assess(
            (int, int) hotSpotModelId,
            SortedDictionary<int, IAngleAnalysis> hotSpotPrincipalStressAngles,
            SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults)
        {
            var diagnostics = new List<string>();
            // Keys are shifted up by one before correction so they line up with the keys of the
            // hot spot final results; entries with no angles are dropped here and never reach the
            // corrector.
            var remapped = RemapAngleAnalysis(hotSpotPrincipalStressAngles);
            var (corrected, flipCount) = EigenvectorFlipCorrector.CorrectEigenvectorFlips(remapped, hotSpotFinalResults);
            // A message is added only when at least one flip was corrected, so a hot spot with no
            // flips adds no diagnostics.
            if (flipCount > 0)
                diagnostics.Add($"  Hot spot ({hotSpotModelId.Item1}, {hotSpotModelId.Item2}): {flipCount} eigenvector 180-deg flips corrected.");
            return (corrected, diagnostics);
        }

        /// <summary>
        /// Remaps angle analysis keys by shifting each key up by one.
        /// Entries without any accumulated angles are left out.
        /// </summary>
        internal static SortedDictionary<int, IAngleAnalysis> RemapAngleAnalysis(SortedDictionary<int, IAngleAnalysis> hotSpotPrincipalStressAngles)
        {
            var remapped = new SortedDictionary<int, IAngleAnalysis>();
            foreach (var (existingKey, angles) in hotSpotPrincipalStressAngles)
            {
                // Empty angle analyses are skipped, so a hot spot with no accumulated angles is
                // absent from the output rather than present with no data.
                if (angles.Count > 0)
                    remapped[existingKey + 1] = angles;
            }
            return remapped;
        }
    }
}
