/*
 * Counts cycles from turning-point series; the series can arrive in several Count calls, with
 * isNotTheFirstSeries set on later ones, and CountFinal with a residual strategy settles the
 * turning points left over.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Counts the cycles of one or more series of turning points; the counts are read through IRainflowCycleCount.
    /// </summary>
    public interface IRainflowCycleCounter : IRainflowCycleCount
    {
        /// <summary>
        /// Also takes the counted stress component and its associated components from the hot-spot
        /// results, so each cycle can carry its associated ranges.
        /// </summary>
        void Count(IPeakAndValleyData peakAndValleyData, RdstressCompRef countedStressComponent, List<RdstressCompRef> associatedStressComponents, IReadOnlyList<HotSpotFinalResult> hotSpotResults, bool isNotTheFirstSeries = false);
        void Count(IPeakAndValleyData peakAndValleyData, List<Queue<ITurningPointAssociatedStresses>> peakAndValleyAssociatedData);
        /// <summary>
        /// Returns the cycles it finds as pairs of turning-point indices.
        /// </summary>
        List<(int, int)> Count(IPeakAndValleyData peakAndValleyData, bool isNotTheFirstSeries = false);
        void CountFinal(ResidualStrategy halfCycleStrategy);
        /// <summary>
        /// Holds the turning points, as index and value, that no closed cycle used.
        /// </summary>
        IRfcStack<(int, double)> Residual { get; }
        List<IRfcStack<ITurningPointAssociatedStresses>> ResidualAssociated { get; }
    }
}
