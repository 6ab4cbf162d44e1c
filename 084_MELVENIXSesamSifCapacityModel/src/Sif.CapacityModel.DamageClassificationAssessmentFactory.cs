/*
 * Grades how proportional the loading is at each result point of a hot spot, using the per-point
 * angle statistics from the angle assessment and the sector selector. For each point it picks S-N
 * curve sectors for the dominant angle and for the angle 90° away, and computes the empirical CPI.
 * It lifts that CPI to the Green threshold when the direction-change or shear/normal criterion
 * passes, then grades the point Green, Yellow or Red. Every point, Red included, goes into a
 * dictionary keyed by result point number, and a readable diagnostic trace is collected along the
 * way. The hot spot as a whole is flagged when no point ends up non-Red.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using System.Linq;
using ResultPointNo = int;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Factory/service for constructing IDamageClassificationAssessment objects.
/// For each result point:
///   - Selects the S-N curve sectors for σ_p_1 (dominant angle) and σ_p_2 (orthogonal angle)
///   - Computes CPI from the angle analysis; if MELVENIX-RP-C203 Criterion 1 (direction change) or
///     Criterion 2 (shear/normal ratio) is satisfied, the CPI is raised to at least the Green threshold
///   - CPI >= 0.9: Green; CPI >= 0.7: Yellow, flagged for review; CPI &lt; 0.7: Red, flagged as non-proportional
/// The hot spot is marked non-proportional if all result points are classified Red.
/// Returns IDamageClassificationAssessment.
/// </summary>
public sealed class DamageClassificationAssessmentFactory : IDamageClassificationAssessmentFactory
{
    /// <summary>
    /// Lower bound for Green. ClassifyRiskLevel uses it, and it is also the floor the CPI is raised
    /// to when a criterion passes, so a lifted point always lands in Green.
    /// </summary>
    private const double GreenThreshold = 0.9;

    /// <inheritdoc />
    public IDamageClassificationAssessment Create(
        (int, int) hotSpotModelId,
        IAngleAssessment angleAssessment,
        ISnCurveSectorSelector snCurveSectorSelector)
    {
        // With no shear/normal ratios and no direction-change strategy results, only the direction
        // check from each point's own angle statistics can raise the CPI.
        return Create(hotSpotModelId, angleAssessment, snCurveSectorSelector, null);
    }

    /// <inheritdoc />
    public IDamageClassificationAssessment Create(
        (int, int) hotSpotModelId,
        IAngleAssessment angleAssessment,
        ISnCurveSectorSelector snCurveSectorSelector,
        IReadOnlyDictionary<int, ShearNormalRatioResult>? shearNormalRatios)
    {
        // Passing null for the direction-change results leaves Criterion 1 to the angle statistics
        // alone.
        return Create(hotSpotModelId, angleAssessment, snCurveSectorSelector, shearNormalRatios, null);
    }

    /// <inheritdoc />
    public IDamageClassificationAssessment Create(
        (int, int) hotSpotModelId,
        IAngleAssessment angleAssessment,
        ISnCurveSectorSelector snCurveSectorSelector,
        IReadOnlyDictionary<int, ShearNormalRatioResult>? shearNormalRatios,
        IReadOnlyDictionary<int, DirectionChangeCriterionResult>? directionChangeResults)
    {
        // Collects readable lines in insertion order; the list is handed to the returned
        // assessment.
        var diagnosticEntries = new List<string>();

        // SortedDictionary keeps the output ordered by result point number, whatever order the
        // angle assessment enumerates its points in.
        var result = new SortedDictionary<ResultPointNo, IDamageClassificationAnalysis>();

        // Sector is taken from the calling ISnCurveSectorSelector instance
        var effSector = snCurveSectorSelector.EffSector;
        // The boundaries are read once and applied to every point's CPI computation.
        var cpiSectorBoundaries = snCurveSectorSelector.CpiSectorBoundaries;

        // Counts points that are not Red; after the loop it decides the hot-spot flag.
        var includedCount = 0;

        foreach (var kvp in angleAssessment.AngleAnalysisPerResultPoint)
        {
            var resultPointNo = kvp.Key;
            var dirStats = kvp.Value;

            // The dominant angle drives both sector selections and the α flags below, so every
            // per-point output depends on it.
            var maxStressAngle = dirStats.GetDominantAngleDeg();

            var effS_N = snCurveSectorSelector.SelectSector(maxStressAngle, "σ_p_1", resultPointNo);
            diagnosticEntries.Add(
                $"Eq. 5.11 S-N curve selection: result point {resultPointNo}, σ_p_1 dominant angle = {maxStressAngle.ToString("F1", System.Globalization.CultureInfo.InvariantCulture)} deg" +
                $" => sector [{effS_N.StartAngleDeg.ToString("F1", System.Globalization.CultureInfo.InvariantCulture)}," +
                $" {effS_N.EndAngleDeg.ToString("F1", System.Globalization.CultureInfo.InvariantCulture)}] deg," +
                $" S-N curve = {effS_N.Institution}/{effS_N.Name}");

            // σ_p_2 evaluated on orthogonal plane (dominant angle + 90° mapped to upper half-plane)
            var maxStressAngle2 = MapToUpperHalfPlane(maxStressAngle + 90.0);
            // Example: a dominant angle of 30° gives 120°, which maps to -60°; a dominant angle of
            // -30° gives 60°, which stays unchanged.
            var effS_N2 = snCurveSectorSelector.SelectSector(maxStressAngle2, "σ_p_2", resultPointNo);
            diagnosticEntries.Add(
                $"Eq. 5.11 S-N curve selection: result point {resultPointNo}, σ_p_2 orthogonal angle = {maxStressAngle2.ToString("F1", System.Globalization.CultureInfo.InvariantCulture)} deg" +
                $" => sector [{effS_N2.StartAngleDeg.ToString("F1", System.Globalization.CultureInfo.InvariantCulture)}," +
                $" {effS_N2.EndAngleDeg.ToString("F1", System.Globalization.CultureInfo.InvariantCulture)}] deg," +
                $" S-N curve = {effS_N2.Institution}/{effS_N2.Name}");

            // Compute empirical concentration (percentage) within 10°
            var empiricalConcentration = dirStats.GetConcentrationPercent(10.0);

            // Compute maximum angular excursion — MELVENIX-RP-C203 Eq 5.12 Criterion 1
            var (rawMaxExcursion, directionSatisfied) = dirStats.GetMaxAngularExcursion(10.0);
            // maxExcursion keeps the value from the angle statistics even if a strategy result
            // later changes directionSatisfied. The strategy's own Δ_max only appears in its
            // diagnostic line.
            var maxExcursion = rawMaxExcursion;

            // If direction change strategy results are available, fold them into
            // the direction criterion so that the strategy can provide the direction-change pass.
            if (directionChangeResults is not null && directionChangeResults.TryGetValue(resultPointNo, out var dirChangeResult))
            {
                // The OR lets a strategy result turn a failed check into a pass but never a pass
                // into a fail. Points without a strategy entry keep the statistics' verdict.
                directionSatisfied = directionSatisfied || dirChangeResult.SatisfiesCriterion;
                diagnosticEntries.Add(
                    $"  RP {resultPointNo} MELVENIX-RP-C203 Criterion 1 (strategy): " +
                    $"Δ_max = {dirChangeResult.MaxExcursionDeg.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}°, " +
                    $"satisfied = {dirChangeResult.SatisfiesCriterion}");
            }

            // Compute shear/normal stress ratio — MELVENIX-RP-C203 Eq 5.12 Criterion 2
            ShearNormalRatioResult? shearNormalRatio = null;
            if (shearNormalRatios is not null && shearNormalRatios.TryGetValue(resultPointNo, out var sn))
            {
                shearNormalRatio = sn;
                diagnosticEntries.Add(
                    $"  RP {resultPointNo} MELVENIX-RP-C203 Criterion 2 (shear/normal ratio): " +
                    $"R_τ = {sn.ShearStressRange.ToString("E4", System.Globalization.CultureInfo.InvariantCulture)}, " +
                    $"R_σ = {sn.NormalStressRange.ToString("E4", System.Globalization.CultureInfo.InvariantCulture)}, " +
                    $"ratio = {(double.IsPositiveInfinity(sn.Ratio) ? "∞" : sn.Ratio.ToString("F4", System.Globalization.CultureInfo.InvariantCulture))}, " +
                    $"satisfied = {sn.SatisfiesCriterion}");
            }

            // Compute the proportionality index using the selected sector's boundaries
            var (empiricalCpi, empiricalRisk, cpiDiagnostics) = dirStats.ComputeProportionalityIndex(cpiSectorBoundaries);

            diagnosticEntries.Add($"  RP {resultPointNo} CPI assessment (empirical concentration = {empiricalConcentration.ToString("F1", System.Globalization.CultureInfo.InvariantCulture)}%):");
            // Splitting on '\n' with RemoveEmptyEntries drops blank lines. TrimEnd removes
            // trailing whitespace such as a '\r' left from "\r\n" endings, so each indented line
            // carries no trailing characters.
            foreach (var line in cpiDiagnostics.Split('\n', System.StringSplitOptions.RemoveEmptyEntries))
            {
                diagnosticEntries.Add("    " + line.TrimEnd());
            }

            // MELVENIX-RP-C203 Criteria 1 & 2 raise the CPI to at least the Green threshold
            var statisticsMethod9Satisfied = directionSatisfied || (shearNormalRatio?.SatisfiesCriterion ?? false);
            // Example: an empirical CPI of 0.65 (Red) with a passing criterion becomes max(0.65,
            // 0.9) = 0.9, Green; an empirical 0.95 stays 0.95. Without a passing criterion the
            // empirical CPI is used unchanged.
            var cpi = statisticsMethod9Satisfied ? Math.Max(empiricalCpi, GreenThreshold) : empiricalCpi;
            var riskLevel = ClassifyRiskLevel(cpi);

            // Logged only when the final grade differs from the grade the statistics reported, so
            // a point that was already Green and passes a criterion adds no line.
            if (statisticsMethod9Satisfied && riskLevel != empiricalRisk)
            {
                // When both criteria pass, Criterion 1 is the one named.
                var criterionSource = directionSatisfied ? "Criterion 1 (direction change Δ_max ≤ 10°)" : "Criterion 2 (shear/normal ratio < 15%)";
                diagnosticEntries.Add(
                    $"  RP {resultPointNo} CPI criterion adjustment: statistical = {empiricalCpi.ToString("F4", System.Globalization.CultureInfo.InvariantCulture)} ({empiricalRisk}), " +
                    $"adjusted = {cpi.ToString("F4", System.Globalization.CultureInfo.InvariantCulture)} ({riskLevel}) [{criterionSource} satisfied]");
            }

            // The bands overlap: a dominant angle of 50° sets both hasAlpha0 and hasAlpha90, while
            // 20° sets only hasAlpha0. Angles outside [-90, 90] set neither flag.
            var hasAlpha0 = maxStressAngle >= -60.0 && maxStressAngle <= 60.0;
            var hasAlpha90 = (maxStressAngle >= -90.0 && maxStressAngle <= -45.0)
                          || (maxStressAngle >= 45.0 && maxStressAngle <= 90.0);

            // The same bands are applied to the orthogonal angle; for example, a dominant angle of
            // 30° gives -60°, which sets both σ_p_2 flags.
            var hasAlpha2_0 = maxStressAngle2 >= -60.0 && maxStressAngle2 <= 60.0;
            var hasAlpha2_90 = (maxStressAngle2 >= -90.0 && maxStressAngle2 <= -45.0)
                            || (maxStressAngle2 >= 45.0 && maxStressAngle2 <= 90.0);

            // Only Red counts as non-proportional; Yellow points proceed and are just flagged for
            // review.
            var isNonProportional = riskLevel == ProportionalityRiskLevel.Red;

            // The entry is stored before the Red check, so "skipped" points still appear in the
            // result with their non-proportional flag set.
            result[resultPointNo] = new DamageClassificationAnalysis(
                maxStressAngle,
                maxStressAngle2,
                effS_N,
                effS_N2,
                effSector,
                hasAlpha0,
                hasAlpha90,
                hasAlpha2_0,
                hasAlpha2_90,
                empiricalCpi,
                cpi,
                riskLevel,
                empiricalConcentration,
                maxExcursion,
                directionSatisfied,
                shearNormalRatio,
                isNonProportional);

            // Reports the raw excursion from the angle statistics alongside the combined verdict,
            // which may include the strategy result.
            diagnosticEntries.Add($"  RP {resultPointNo} MELVENIX-RP-C203 direction criterion: Δ_max = {maxExcursion.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}°, satisfied = {directionSatisfied}");

            if (isNonProportional)
            {
                diagnosticEntries.Add(
                    $"  WARNING: Result point {resultPointNo} for hot spot ({hotSpotModelId.Item1}, {hotSpotModelId.Item2}): " +
                    $"CPI = {cpi.ToString("F4", System.Globalization.CultureInfo.InvariantCulture)}, risk level = Red (non-proportional loading likely). " +
                    $"Concentration = {empiricalConcentration.ToString("F1", System.Globalization.CultureInfo.InvariantCulture)}%, dominant angle = {maxStressAngle.ToString("F1", System.Globalization.CultureInfo.InvariantCulture)} deg. " +
                    $"Fall back to multi-directional (CF12) analysis recommended. Skipping this result point.");
            }
            else
            {
                // Green and Yellow points both count toward the hot spot being usable.
                includedCount++;

                if (riskLevel == ProportionalityRiskLevel.Yellow)
                {
                    diagnosticEntries.Add(
                        $"  REVIEW: Result point {resultPointNo} for hot spot ({hotSpotModelId.Item1}, {hotSpotModelId.Item2}): " +
                        $"CPI = {cpi.ToString("F4", System.Globalization.CultureInfo.InvariantCulture)}, risk level = Yellow (marginal proportionality). " +
                        $"Concentration = {empiricalConcentration.ToString("F1", System.Globalization.CultureInfo.InvariantCulture)}%, dominant angle = {maxStressAngle.ToString("F1", System.Globalization.CultureInfo.InvariantCulture)} deg. " +
                        $"Proceeding with Eq. 5.11 but flagging for engineering review.");
                }
            }
        }

        // True when every point was Red, and also when the angle assessment had no result points
        // at all.
        var isNonProportionalHotSpot = includedCount == 0;

        if (isNonProportionalHotSpot)
        {
            diagnosticEntries.Add(
                $"WARNING: No result points passed the CPI proportionality assessment for hot spot ({hotSpotModelId.Item1}, {hotSpotModelId.Item2}). " +
                $"All result points classified as Red (non-proportional). Multi-directional (CF12) analysis recommended. Skipping.");
        }

        // The same effSector from the selector accompanies the whole assessment and every
        // per-point entry.
        return new DamageClassificationAssessment(result, effSector, isNonProportionalHotSpot, diagnosticEntries);
    }

    /// <summary>
    /// Classifies the CPI into a risk level.
    /// CPI >= 0.9 => Green; >= 0.7 => Yellow; &lt; 0.7 => Red.
    /// </summary>
    private static ProportionalityRiskLevel ClassifyRiskLevel(double cpi)
    {
        // Boundaries are inclusive: 0.9 is Green, 0.7 is Yellow and 0.6999 is Red. NaN fails both
        // comparisons and falls through to Red.
        if (cpi >= GreenThreshold)
            return ProportionalityRiskLevel.Green;

        if (cpi >= 0.7)
            return ProportionalityRiskLevel.Yellow;

        return ProportionalityRiskLevel.Red;
    }

    /// <summary>
    /// Maps a stress angle (degrees) towards the upper half-plane [-90, 90] by:
    /// - Subtracting 180 if greater than 90
    /// - Adding 180 if less than -90
    /// - Leaving unchanged if already in [-90, 90]
    /// </summary>
    public static double MapToUpperHalfPlane(double angleDeg)
    {
        // Shifts by 180° only once, so inputs in [-270, 270] end up in [-90, 90]. For example, 120
        // becomes -60, -135 becomes 45, and 90 and -90 stay as they are.
        if (angleDeg > 90.0)
            return angleDeg - 180.0;
        if (angleDeg < -90.0)
            return angleDeg + 180.0;
        return angleDeg;
    }
}
