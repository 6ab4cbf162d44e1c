/*
 * Records principal stress histories reported during fatigue screening and hands them out as
 * snapshots. OnPrincipalStressComputed adds the instant to the history of its element and check
 * point, and adds each stress value to the list of its result point and component.
 * GetAccumulatedHistories copies all of it, under the same lock.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

/// <summary>
/// Keeps the principal stresses the screening check nodes report, per element and check point: the
/// time instants and, per result point and principal stress component, the stress at each instant.
/// The check nodes report concurrently, so every access is locked.
/// </summary>
public sealed class RecordingPrincipalStressHistoryObserver : IPrincipalStressHistoryObserver
{
    /// <summary>
    /// Keyed by (element, check point). The inner keys are (result point, component), with
    /// components counted from 1, and the sorted dictionary keeps them ordered by result point,
    /// then component.
    /// </summary>
    private readonly Dictionary<(int, int), (List<double> Times, SortedDictionary<(int, int), List<double>> Stresses)> histories = [];

    public bool IsRecording => true;

    public void OnPrincipalStressComputed(int internalElementId, int checkPointId, double timeInstant, SortedDictionary<int, List<HotSpotPrincipalStressResult>> principalStresses)
    {
        lock (histories)
        {
            if (!histories.TryGetValue((internalElementId, checkPointId), out var history))
            {
                // The first report for a pair creates empty lists for its times and stresses.
                histories[(internalElementId, checkPointId)] = history = ([], []);
            }
            history.Times.Add(timeInstant);
            foreach (var (resultPoint, results) in principalStresses)
            {
                foreach (var result in results)
                {
                    for (int component = 0; component < result.PrincipalStress.Count; component++)
                    {
                        // Component index 0 is stored as 1, so three components give keys 1, 2 and
                        // 3.
                        if (!history.Stresses.TryGetValue((resultPoint, component + 1), out var stresses))
                        {
                            history.Stresses[(resultPoint, component + 1)] = stresses = [];
                        }
                        stresses.Add(result.PrincipalStress[component]);
                    }
                }
            }
        }
    }

    public IReadOnlyDictionary<(int Element, int Checkpoint), (IReadOnlyList<double> ElementLocalNormalStresses, IReadOnlyList<ResultPointStressHistory> StressHistories)> GetAccumulatedHistories()
    {
        lock (histories)
        {
            // Lists are copied with ToList inside the lock, so the returned snapshot does not
            // change as recording goes on.
            return histories.ToDictionary(entry => entry.Key, entry => ((IReadOnlyList<double>)entry.Value.Times.ToList(),
                (IReadOnlyList<ResultPointStressHistory>)entry.Value.Stresses.Select(s => new ResultPointStressHistory(s.Key.Item1, s.Key.Item2, s.Value.ToList())).ToList()));
        }
    }
}
