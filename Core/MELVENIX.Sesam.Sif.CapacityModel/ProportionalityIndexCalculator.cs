using System;
using System.Text;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Computes the Compound Proportionality Index (CPI) from four normalised diagnostic
/// scores, maps it to a risk level, and reports the weighting contribution of each term.
/// </summary>
public static class ProportionalityIndexCalculator
{
    // Nominal weights.
    private const double WeightConcentration = 0.35;
    /// <summary>
    /// The four weights sum to 1.0. A change to one must keep that sum, or the detail lines stop
    /// adding up to the CPI shown.
    /// </summary>
    private const double WeightRayleigh = 0.15;
    private const double WeightBimodality = 0.25;
    private const double WeightBoundary = 0.25;

    /// <summary>
    /// Computes the CPI and classifies it into a risk level, returning a diagnostic
    /// detail string that breaks down the weighting contribution of every component.
    /// </summary>
    /// <param name="concentrationScore">1 - R-bar (mean resultant length). Low = high concentration.</param>
    /// <param name="rayleighScore">1 - p from circular Rayleigh test. High = significantly clustered.</param>
    /// <param name="bimodalityScore">1 - bimodality from Schwarz criterion.</param>
    /// <param name="boundaryScore">1 - Pmax from wrapped Cauchy CDF.</param>
    /// <returns>Tuple of (CPI, risk level, diagnostic detail string).</returns>
    public static (double cpi, ProportionalityRiskLevel riskLevel, string detail) Compute(
        double concentrationScore,
        double rayleighScore,
        double bimodalityScore,
        double boundaryScore)
    {
        // Classical weighted mean rule: the nominal weights always sum to 1.0.
        // A NaN score (input failed its diagnostic validity floor) is EXCLUDED and its
        // weight is redistributed proportionally across the remaining valid scores, so
        // the other diagnostics still contribute to CPI while the invalid term adds
        // no (dis)proportionality evidence. If every score is NaN, CPI falls back to 0.
        double totalWeight = 0.0;
        double weightedSum = 0.0;
        AccumulateComponent(concentrationScore, WeightConcentration, ref totalWeight, ref weightedSum);
        AccumulateComponent(rayleighScore, WeightRayleigh, ref totalWeight, ref weightedSum);
        AccumulateComponent(bimodalityScore, WeightBimodality, ref totalWeight, ref weightedSum);
        AccumulateComponent(boundaryScore, WeightBoundary, ref totalWeight, ref weightedSum);

        // Dividing by the valid weight rescales after exclusions. Example: with Rayleigh NaN and
        // the other three at 1.0, CPI = 0.85 / 0.85 = 1.0.
        double cpi = totalWeight > 0.0 ? weightedSum / totalWeight : 0.0;

        // Classify risk level
        ProportionalityRiskLevel riskLevel;
        // Bounds are inclusive: exactly 0.9 is Proportional and exactly 0.7 is MinorDeviation. An
        // all-NaN input yields 0 and therefore SignificantDeviation.
        if (cpi >= 0.9)
        {
            riskLevel = ProportionalityRiskLevel.Proportional;
        }
        else if (cpi >= 0.7)
        {
            riskLevel = ProportionalityRiskLevel.MinorDeviation;
        }
        else
        {
            riskLevel = ProportionalityRiskLevel.SignificantDeviation;
        }

        // Diagnostic string
        StringBuilder sb = new StringBuilder();
        sb.AppendLine($"CPI = {cpi:F4} -> {riskLevel}");
        // Must receive the same totalWeight as the sum, so that the listed contributions add up to
        // the CPI.
        AppendComponentDiag(sb, "Concentration (R-bar)", concentrationScore, WeightConcentration, totalWeight);
        AppendComponentDiag(sb, "Rayleigh (1-p)", rayleighScore, WeightRayleigh, totalWeight);
        AppendComponentDiag(sb, "Unimodality (1-B)", bimodalityScore, WeightBimodality, totalWeight);
        AppendComponentDiag(sb, "Boundary safety (1-Pmax)", boundaryScore, WeightBoundary, totalWeight);
        return (cpi, riskLevel, sb.ToString());
    }

    /// <summary>
    /// Computes the log-likelihood ratio between the Wrapped Cauchy and von Mises fits.
    /// Positive values favour Wrapped Cauchy, negative values favour von Mises.
    /// </summary>
    public static double GetLogLikelihoodRatio(double wrappedCauchyLogLikelihood, double vonMisesLogLikelihood)
    {
        // Checked explicitly so that a missing fit reads as NaN rather than as a spurious
        // preference. The infinities still pass through the subtraction.
        if (double.IsNaN(wrappedCauchyLogLikelihood) || double.IsNaN(vonMisesLogLikelihood))
        {
            return double.NaN;
        }
        return wrappedCauchyLogLikelihood - vonMisesLogLikelihood;
    }

    /// <summary>
    /// Adds one diagnostic score's weighted term to the running total when the score is
    /// valid (not NaN). NaN scores are skipped so their weight is redistributed
    /// proportionally across the remaining valid scores.
    /// </summary>
    private static void AccumulateComponent(double score, double weight, ref double totalWeight, ref double weightedSum)
    {
        if (double.IsNaN(score))
        {
            return;
        }
        totalWeight += weight;
        weightedSum += weight * score;
    }

    /// <summary>
    /// Appends a per-component contribution line: normalised weight × score = partial CPI.
    /// A NaN score is reported as excluded (its weight redistributed).
    /// </summary>
    private static void AppendComponentDiag(StringBuilder sb, string label, double score, double nominalWeight, double totalWeight)
    {
        if (double.IsNaN(score))
        {
            sb.AppendLine($"  {label,-28} N/A (weight redistributed)");
            return;
        }

        // The guard matters only when every score is NaN, and that path returns earlier, so it is
        // defensive.
        double normalisedWeight = totalWeight > 0.0 ? nominalWeight / totalWeight : 0.0;
        double contribution = normalisedWeight * score;
        sb.AppendLine($"  {label,-28} {score:F4} x {normalisedWeight:F4} = {contribution:F4}");
    }
}
