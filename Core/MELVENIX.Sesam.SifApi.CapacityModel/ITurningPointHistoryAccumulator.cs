/*
 * Collects turning points under a result point index and a stress component index. Points can be
 * added one at a time, as a list, or taken from hot spot principal stress histories, where a flag
 * chooses whether the second principal stress is also counted. GetTurningPointHistories returns
 * what was collected, using the given dictionary to map indexes to numbers.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;

namespace MELVENIX.Sesam.SifApi.CapacityModel;

public interface ITurningPointHistoryAccumulator
{
    void Accumulate(int resultPointIndex, int componentIndex, double turningPoint);

    void Accumulate(int resultPointIndex, int componentIndex, IReadOnlyList<double> turningPoints);

    void AccumulateFromStressHistories(SortedDictionary<int, List<HotSpotPrincipalStressResult>> hotSpotFinalResults,
        bool countsSecondPrincipalStress);

    IReadOnlyList<ResultPointTurningPointHistory> GetTurningPointHistories(IReadOnlyDictionary<int, int> indexToNumber);
}
