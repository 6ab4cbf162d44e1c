/*
 * Immutable holder for one angle assessment: whether the standard principal-stress direction
 * method applied, the per-result-point analyses ordered by result point id, and the log lines.
 * Constructor arguments are stored as given.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class AngleAssessment : IAngleAssessment
    {
        public AngleAssessment(
            bool standardPrincipalStressDirectionMethod,
            SortedDictionary<int, IAngleAnalysis> angleAnalysisPerResultPoint,
            IReadOnlyList<string> log)
        {
            StandardPrincipalStressDirectionMethod = standardPrincipalStressDirectionMethod;
            AngleAnalysisPerResultPoint = angleAnalysisPerResultPoint;
            Log = log;
        }

        public bool StandardPrincipalStressDirectionMethod { get; }

        public SortedDictionary<int, IAngleAnalysis> AngleAnalysisPerResultPoint { get; }

        public IReadOnlyList<string> Log { get; }
    }
}
