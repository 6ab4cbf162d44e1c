using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

/// <summary>
/// Keeps the counted stress ranges the screening check nodes report, one entry per element and
/// check point (a later report replaces an earlier one). The check nodes report concurrently.
/// </summary>
public sealed class RecordingStressRangeObserver : IStressRangeObserver
{
    private readonly Dictionary<(int, int), StressRangeEntry> entries = [];

    public bool IsRecording => true;

    public void OnStressRangesComputed(int internalElementId, int checkPointId, int elementNumber, SesamFatigueElementCheck elementCheck, SesamFatigueCheckPointSide side, IReadOnlyList<ResultPointStressRanges> stressRanges)
    {
        lock (entries)
        {
            entries[(internalElementId, checkPointId)] = new StressRangeEntry(elementNumber, elementCheck, side, stressRanges);
        }
    }

    public IReadOnlyDictionary<(int Element, int Checkpoint), StressRangeEntry> GetAccumulatedStressRangeEntries()
    {
        lock (entries)
        {
            return new Dictionary<(int, int), StressRangeEntry>(entries);
        }
    }
}
