/*
 * Writes principal stress histories, keyed by element number and check point id, as time instants
 * plus per-result-point histories, using the given separator.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

public interface IPrincipalStressHistoryWriter
{
    void Write(
        string outputPath,
        IReadOnlyDictionary<(int elementNumber, int checkPointId), (IReadOnlyList<double> timeInstants, IReadOnlyList<ResultPointStressHistory> stressHistoriesByResultPoint)> histories,
        char separator);
}
