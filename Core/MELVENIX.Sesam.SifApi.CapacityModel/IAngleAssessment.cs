using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Provides angle assessment results for a hot-spot model, including angle analysis per result point
    /// and assessment log. Passed to downstream strategies (e.g.
    /// <see cref="IDirectionChangeCriterionStrategy"/>).
    /// </summary>
    public interface IAngleAssessment
    {
        /// <summary>
        /// True when the standard contact principal stress direction method was used
        /// (simplified direction approach).
        /// </summary>
        bool StandardPrincipalStressDirectionMethod { get; }

        /// <summary>
        ///  Per-result-point angle analysis. Keys match the result
        /// point numbers; values are direction accumulators for the angle analysis methods.
        /// May be empty (Count == 0) for accumulators that carry no per-point angle analysis.
        /// </summary>
        SortedDictionary<int, IAngleAnalysis> AngleAnalysisPerResultPoint { get; }

        /// <summary>Assessed angle analysis log messages.</summary>
        IReadOnlyList<string> Log { get; }
    }
}
