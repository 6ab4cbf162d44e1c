/*
 * Collects turning-point sequences keyed by result point index and principal stress component,
 * appending in arrival order so that repeated calls extend the same list.
 * AccumulateFromStressHistories reduces each result point's principal stress history to peaks and
 * valleys. Component 0 is always stored, and component 1 only on request. GetTurningPointHistories
 * then turns the collected data into copies keyed by result point number, sorted by that number
 * and then by component.
 */
namespace MELVENIX.Sesam.Sif.CapacityModel;

using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;

public sealed class TurningPointHistoryAccumulator : ITurningPointHistoryAccumulator
{
    /// <summary>
    /// Each list is created on the first value for its key and only ever appended to.
    /// </summary>
    private readonly Dictionary<(int ResultPointIndex, int ComponentIndex), List<double>> _data = new();

    public void Accumulate(int resultPointIndex, int componentIndex, double turningPoint)
    {
        var key = (resultPointIndex, componentIndex);

        if (!_data.TryGetValue(key, out var turningPoints))
        {
            turningPoints = new List<double>();
            _data[key] = turningPoints;
        }

        turningPoints.Add(turningPoint);
    }

    public void Accumulate(int resultPointIndex, int componentIndex, IReadOnlyList<double> turningPoints)
    {
        if (turningPoints == null) throw new ArgumentNullException(nameof(turningPoints));

        for (var i = 0; i < turningPoints.Count; i++)
        {
            Accumulate(resultPointIndex, componentIndex, turningPoints[i]);
        }
    }

    public void AccumulateFromStressHistories(SortedDictionary<int, List<HotSpotPrincipalStressResult>> hotSpotFinalResults, bool countsSecondPrincipalStress)
    {
        if (hotSpotFinalResults == null) throw new ArgumentNullException(nameof(hotSpotFinalResults));

        foreach (var (resultPointIndex, hotSpotHistories) in hotSpotFinalResults)
        {
            // Component 0 takes PrincipalStress[0] of every history entry, in the order the list
            // holds them.
            var principalStress1Values = hotSpotHistories.Select(r => r.PrincipalStress[0]).ToList();

            var principalStress1Data = PeakAndValleyCompression.ComputeElement(
                CoreDefinitions.RdstressCompRef.S_Principle,
                principalStress1Values, false, 0);
            Accumulate(resultPointIndex, 0, principalStress1Data.PeaksAndValleys);

            if (countsSecondPrincipalStress)
            {
                var principalStress2Values = hotSpotHistories.Select(r => r.PrincipalStress[1]).ToList();

                var principalStress2Data = PeakAndValleyCompression.ComputeElement(
                    CoreDefinitions.RdstressCompRef.S_Principle,
                    principalStress2Values, false, 0);
                // The second principal stress is stored under component 1. Without
                // countsSecondPrincipalStress, no component-1 key is created by this method.
                Accumulate(resultPointIndex, 1, principalStress2Data.PeaksAndValleys);
            }
        }
    }

    public IReadOnlyList<ResultPointTurningPointHistory> GetTurningPointHistories(IReadOnlyDictionary<int, int> indexToNumber)
    {
        if (indexToNumber == null) throw new ArgumentNullException(nameof(indexToNumber));

        var result = new List<ResultPointTurningPointHistory>();

        foreach (var entry in _data)
        {
            var (resultPointIndex, componentIndex) = entry.Key;
            var turningPoints = entry.Value;

            if (!indexToNumber.TryGetValue(resultPointIndex, out var resultPointNumber))
            {
                // A single index without a mapping aborts the whole call, and no partial list is
                // returned.
                throw new ArgumentException($"No result point number mapping found for result point index {resultPointIndex}.", nameof(indexToNumber));
            }

            result.Add(new ResultPointTurningPointHistory(
                resultPointNumber,
                componentIndex,
                new List<double>(turningPoints)));
        }

        // Dictionary enumeration order is not defined, so the sort fixes the output order: result
        // point number first, then component.
        result.Sort((a, b) =>
        {
            var cmp = a.ResultPointNumber.CompareTo(b.ResultPointNumber);
            return cmp != 0 ? cmp : a.PrincipalStressComponent.CompareTo(b.PrincipalStressComponent);
        });

        return result;
    }
}
