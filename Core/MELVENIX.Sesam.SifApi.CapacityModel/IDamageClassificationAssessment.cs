using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Collection of damage classification outputs for a HSM hot spot model.
    /// </summary>
    public interface IDamageClassificationAssessment
    {
        /// <summary>Per-result-point classification holding effective sector, CPI, and risk data.</summary>
        SortedDictionary<int, IDamageClassificationAnalysis> ClassificationPerResultPoint { get; }

        /// <summary>Effective SN-curve sector selection for the parallel axis.</summary>
        SnCurveSectorSelection EffSector { get; }

        /// <summary>True when the model selected SkippedByDirectionChangeCriterion for every usable result point.</summary>
        bool AllSkipped { get; }

        /// <summary>Assessment log messages.</summary>
        IReadOnlyList<string> Log { get; }
    }
}
