using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Monitors axis selection decisions per result point to detect oscillation in principal stress directions.
    /// Owns the time step boundary concept: tracks the current time step internally and increments it
    /// when FinaliseTimeStep is called after each time step is processed.
    /// </summary>
    public class AxisSelectionMonitor : IAxisSelectionMonitor
    {
        /// <summary>
        /// One chronological list per result point, created on first record.
        /// </summary>
        private readonly Dictionary<int, List<AxisSelectionEntry>> _history = new();
        private int _currentTimeStep = 0;

        /// <summary>
        /// Records an axis selection decision for a specific result point, associating the selected stress with its direction cosines and the time step counter.
        /// </summary>
        /// <param name="resultPointId">Unique identifier of the result point on the member surface.</param>
        /// <param name="selectedStress">The selected principal stress component (e.g. σ1 or σ2) acting on the result point.</param>
        /// <param name="directionCosines">The associated principal axis direction cosines (e.g. n1 or n2, containing nx, ny, nz components).</param>
        public void RecordAxisSelection(int resultPointId, double selectedStress, double[] directionCosines)
        {
            // directionCosines must hold at least two components; a missing Z is stored as 0.
            if (!_history.TryGetValue(resultPointId, out List<AxisSelectionEntry>? entries))
            {
                entries = new List<AxisSelectionEntry>();
                _history[resultPointId] = entries;
            }

            // The entry takes the current time step, so FinaliseTimeStep must be called only after
            // all points of a step are recorded.
            var entry = new AxisSelectionEntry(
                TimeStep: _currentTimeStep,
                SelectedStress: selectedStress,
                DirectionX: directionCosines[0],
                DirectionY: directionCosines[1],
                DirectionZ: directionCosines.Length > 2 ? directionCosines[2] : 0.0
            );
            entries.Add(entry);
        }

        /// <summary>
        /// Advances the time step counter by one once all respective result points of a single time step are processed.
        /// </summary>
        public void FinaliseTimeStep()
        {
            _currentTimeStep++;
        }

        /// <summary>
        /// Fetches the read-only chronological selection history for a specific result point.
        /// Returns an empty list if the result point is unknown.
        /// </summary>
        /// <param name="resultPointId">Unique identifier of the result point on the member surface.</param>
        /// <returns>A read-only list of axis selection entries in chronological order; empty if unknown.</returns>
        public IReadOnlyList<AxisSelectionEntry> GetSelectionHistory(int resultPointId)
        {
            if (_history.TryGetValue(resultPointId, out List<AxisSelectionEntry>? entries))
            {
                return entries;
            }
            // A new empty list is returned each time, so unknown ids are not added to the history.
            return new List<AxisSelectionEntry>();
        }

        /// <summary>
        /// Gets all result point keys currently tracked within the history.
        /// </summary>
        public IEnumerable<int> ResultPointIds => _history.Keys;

        /// <summary>
        /// Counts the number of direction vector sign flips (negative dot product) between
        /// consecutive recorded entries of a result point.
        /// Returns zero if the result point is unknown or there are fewer than 2 recorded entries.
        /// </summary>
        /// <param name="resultPointId">Unique identifier of the result point on the member surface.</param>
        /// <returns>The total number of oscillations/flips.</returns>
        public int GetSwapCount(int resultPointId)
        {
            if (!_history.TryGetValue(resultPointId, out List<AxisSelectionEntry>? entries) || entries.Count < 2)
            {
                return 0;
            }

            int swaps = 0;
            for (int i = 1; i < entries.Count; i++)
            {
                AxisSelectionEntry prev = entries[i - 1];
                AxisSelectionEntry curr = entries[i];

                double dotProduct = (prev.DirectionX * curr.DirectionX) +
                                    (prev.DirectionY * curr.DirectionY) +
                                    (prev.DirectionZ * curr.DirectionZ);

                // A negative dot product means the vectors are more than 90° apart; exactly 90°
                // does not count.
                if (dotProduct < 0.0)
                {
                    swaps++;
                }
            }
            return swaps;
        }

        /// <summary>
        /// Gets the current cumulative time step index tracked by the monitor.
        /// </summary>
        public int TimeStepCount => _currentTimeStep;

        /// <summary>
        /// Record struct representing an axis selection entry.
        /// </summary>
        /// <param name="TimeStep">Zero-based time step index at which the selection occurred.</param>
        /// <param name="SelectedStress">The chosen principal stress value for that time step.</param>
        /// <param name="DirectionX">X-component of the unit direction cosine of the chosen principal axis.</param>
        /// <param name="DirectionY">Y-component of the unit direction cosine of the chosen principal axis.</param>
        /// <param name="DirectionZ">Z-component of the unit direction cosine of the chosen principal axis.</param>
        public readonly record struct AxisSelectionEntry(
            int TimeStep,
            double SelectedStress,
            double DirectionX,
            double DirectionY,
            double DirectionZ
        );
    }
}
