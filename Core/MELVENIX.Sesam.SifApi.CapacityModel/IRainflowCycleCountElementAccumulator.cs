/*
 * Counts cycles for an element check from its principal stress histories, with one counter per
 * stress component, then closes the count with Complete and a residual strategy. Histories arrive
 * through one of several Accumulate overloads, and SesamFatigueCheckPointElementMethod reports
 * which element method this accumulator serves.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Collects the principal stress histories of an element check and counts their cycles, one counter per stress component.
    /// </summary>
    public interface IRainflowCycleCountElementAccumulator
    {
        /// <summary>
        /// Takes a concurrent dictionary, so the input can be filled from several threads;
        /// otherwise its arguments match the overload below.
        /// </summary>
        void AccumulateConcurrent( System.Collections.Concurrent.ConcurrentDictionary<int, List<HotSpotPrincipalStressResult>> hotSpotPrincipalStressResult, bool addFirstPoint = false, bool isNotFirstSequence = false);
        void Accumulate( System.Collections.Generic.SortedDictionary<int, List<HotSpotPrincipalStressResult>> hotSpotPrincipalStressResult, bool addFirstPoint = false, bool isNotFirstSequence = false);
        /// <summary>
        /// Takes raw stress lists keyed twice by integer in place of HotSpotPrincipalStressResult
        /// entries.
        /// </summary>
        void Accumulate( System.Collections.Generic.SortedDictionary<int, System.Collections.Generic.Dictionary<int, List<double>>> hotSpotPrincipalStressResult, bool addFirstPoint = false, bool isNotFirstSequence = false);
        void Complete(ResidualStrategy halfCycleStrategy);
        List<List<IRainflowCycleCount>> RainflowCycleCounts { get; }
        /// <summary>
        /// Takes the same hot-spot final results as the hot-spot accumulator and also keeps the
        /// turning points that GetTurningPoints returns.
        /// </summary>
        void AccumulateAndStoreTurningPoints( System.Collections.Generic.SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults, bool addFirstPoint = false, bool isNotFirstSequence = false);
        List<IPeakAndValleyData> GetTurningPoints();
        List<IRainflowCycleCounter> RainflowCycleCounters { get; }
        SesamFatigueCheckPointElementMethod SesamFatigueCheckPointElementMethod { get; }
    }
}
