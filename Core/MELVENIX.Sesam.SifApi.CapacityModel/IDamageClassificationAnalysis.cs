using System.Linq;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Per-result-point damage classification summary — combines effective-sector selection
    /// with the Cartesian product index and direction-change criterion to classify a HSR result point.
    /// </summary>
    public interface IDamageClassificationAnalysis
    {
        /// <summary>Dominant stress angle in degrees [0, 360].</summary>
        double DominantAngleDeg { get; }

        /// <summary>Orthogonal dominant angle in degrees [0, 360]. NaN when no distinct orthogonal.</summary>
        double OrthogonalAngleDeg { get; }

        /// <summary>SN-curve sector selection for the effective stress range parallel to the HSR axis.</summary>
        SnCurveSectorSelection SelectedSectorP1 { get; }

        /// <summary>SN-curve sector selection for the effective stress range P2.</summary>
        SnCurveSectorSelection SelectedSectorP2 { get; }

        /// <summary>SN-curve sector selection for the effective stress range P_eff (§3.8.3).</summary>
        SnCurveSectorSelection SelectedSectorEff { get; }

        /// <summary>True when P1 attributed to the perpendicular axis.</summary>
        bool IsPerpP1 { get; }

        /// <summary>True when P1 attributed to the parallel axis.</summary>
        bool IsParP1 { get; }

        /// <summary>True when P2 attributed to the perpendicular axis.</summary>
        bool IsPerpP2 { get; }

        /// <summary>True when P2 attributed to the parallel axis.</summary>
        bool IsParP2 { get; }

        /// <summary>Cartesian product proportionality index.</summary>
        double StatisticalCpi { get; }

        /// <summary>Adjusted CPI after Bessel correction + proportionality cancellation.</summary>
        double CpiValue { get; }

        /// <summary>Classification risk level.</summary>
        ProportionalityRiskLevel RiskLevel { get; }

        /// <summary>Angular concentration percentage within 10° of dominant angle.</summary>
        double ConcentrationPercent { get; }

        /// <summary>Maximum angular excursion from dominant, in degrees.</summary>
        double MaxAngularExcursionDeg { get; }

        /// <summary>True when the result point must be skipped from damage classification.</summary>
        bool SatisfiesDirectionChangeCriterion { get; }

        /// <summary>Raw shear-normal classification inputs - null when not evaluated.</summary>
        ShearNormalRatioResult? ShearNormalRatioResult { get; }

        /// <summary>True when the rp was skipped.</summary>
        bool Skipped { get; }
    }
}
