/*
 * Writes intermediate results into a directory for a given element screening method and direction
 * statistics method, from principal stress histories and stress range entries keyed by internal
 * element id and check point id.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

public interface IResultWriterIntermediate
{
    void Write(string outputDirectory, SesamFatigueCheckPointElementMethod method, DirectionStatisticsMethod directionStatisticsMethod, IReadOnlyDictionary<(int elementInternalId, int checkPointId), (IReadOnlyList<double> timeInstants, IReadOnlyList<ResultPointStressHistory> histories)> principalStressHistories, IReadOnlyDictionary<(int elementInternalId, int checkPointId), StressRangeEntry> stressRangeEntries);
}
