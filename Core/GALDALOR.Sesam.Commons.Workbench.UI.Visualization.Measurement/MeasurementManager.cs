using System;
using System.Linq;
using System.Collections.Generic;

using OBBEBEX.One.Graphics;
using Color = OBBEBEX.One.Graphics.Color;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Measurement
{
    /// <summary>
    /// Owns the <see cref="MeasurementRenderable"/> and <see cref="AngleMeasurementRenderable"/> collections
    /// and handles automatic container management.
    /// </summary>
    public class MeasurementManager
    {
        /// <summary>
        /// Shared by linear and angular measurements. Every list change here is mirrored into this
        /// model so what is rendered matches the lists.
        /// </summary>
        private readonly CompositeModel container;
        private readonly Func<IVisualizationView> viewAccessor;
        /// <summary>
        /// Optional. Called before bulk removal so a half-finished gesture is not left pointing at
        /// deleted items.
        /// </summary>
        private readonly Action cancelInProgress;
        private readonly List<MeasurementRenderable> measurements;
        private readonly List<AngleMeasurementRenderable> angleMeasurements;

        public MeasurementManager(CompositeModel container, Func<IVisualizationView> viewAccessor, Action cancelInProgress = null)
        {
            this.container = container;
            this.viewAccessor = viewAccessor;
            this.cancelInProgress = cancelInProgress;
            measurements = new List<MeasurementRenderable>();
            angleMeasurements = new List<AngleMeasurementRenderable>();
        }

        /// <summary>Linear measurements in the collection.</summary>
        public IReadOnlyList<MeasurementRenderable> Measurements => measurements;

        /// <summary>Angular measurements in the collection.</summary>
        public IReadOnlyList<AngleMeasurementRenderable> AngleMeasurements => angleMeasurements;

        /// <summary>Fires after any measurement is added, removed, or cleared.</summary>
        public event Action MeasurementChanged;

        /// <summary>Total number of measurements (linear + angular).</summary>
        public int Count => measurements.Count + angleMeasurements.Count;

        /// <summary>
        /// Adds a linear measurement and triggers a visualization refresh.
        /// </summary>
        public void Add(MeasurementRenderable measurement)
        {
            ArgumentNullException.ThrowIfNull(measurement);

            // Nothing stops the same measurement from being added twice. Remove takes out only the
            // first occurrence from the list.
            measurements.Add(measurement);
            container.Add(measurement);
            viewAccessor()?.Invalidate();
            MeasurementChanged?.Invoke();
        }

        /// <summary>
        /// Adds an angular measurement and triggers a visualization refresh.
        /// </summary>
        public void AddAngle(AngleMeasurementRenderable measurement)
        {
            ArgumentNullException.ThrowIfNull(measurement);

            angleMeasurements.Add(measurement);
            container.Add(measurement);
            viewAccessor()?.Invalidate();
            MeasurementChanged?.Invoke();
        }

        /// <summary>
        /// Removes a linear measurement and triggers a visualization refresh.
        /// </summary>
        public bool Remove(MeasurementRenderable measurement)
        {
            if (measurement == null) return false;
            bool removed = measurements.Remove(measurement);
            if (removed)
            {
                container.Remove(measurement);
                viewAccessor()?.Invalidate();
                MeasurementChanged?.Invoke();
            }
            return removed;
        }

        /// <summary>
        /// Removes an angular measurement and triggers a visualization refresh.
        /// </summary>
        public bool RemoveAngle(AngleMeasurementRenderable measurement)
        {
            if (measurement == null) return false;
            bool removed = angleMeasurements.Remove(measurement);
            if (removed)
            {
                container.Remove(measurement);
                viewAccessor()?.Invalidate();
                MeasurementChanged?.Invoke();
            }
            return removed;
        }

        /// <summary>
        /// Finds a linear measurement by its stable <see cref="MeasurementRenderable.Id"/>.
        /// </summary>
        public MeasurementRenderable FindById(Guid id) => measurements.FirstOrDefault(m => m.Id == id);

        /// <summary>
        /// Finds an angular measurement by its stable <see cref="AngleMeasurementRenderable.Id"/>.
        /// </summary>
        public AngleMeasurementRenderable FindAngleById(Guid id) => angleMeasurements.FirstOrDefault(m => m.Id == id);

        /// <summary>
        /// Removes all linear and angular measurements.
        /// </summary>
        public void Clear()
        {
            // The in-progress measurement is cancelled first, so its preview is gone before the
            // stored ones are removed.
            cancelInProgress?.Invoke();

            foreach (var m in measurements) container.Remove(m);
            foreach (var m in angleMeasurements) container.Remove(m);
            measurements.Clear();
            angleMeasurements.Clear();

            viewAccessor()?.Invalidate();
            MeasurementChanged?.Invoke();
        }

        /// <summary>
        /// Removes all measurements whose SourceConcepts contain the specified concept.
        /// </summary>
        public void ClearByConcept(Concept concept)
        {
            if (concept == null) return;

            cancelInProgress?.Invoke();

            // Both lists are copied with ToList before any removal, because removing while
            // enumerating the live lists would throw.
            var linearToRemove = measurements.Where(m => m.SourceConcepts.Contains(concept)).ToList();
            var angleToRemove = angleMeasurements.Where(m => m.SourceConcepts.Contains(concept)).ToList();
            // Returns early with no refresh and no event when nothing matches. The in-progress
            // measurement has still been cancelled, though.
            if (linearToRemove.Count == 0 && angleToRemove.Count == 0) return;

            foreach (var m in linearToRemove)
            {
                measurements.Remove(m);
                container.Remove(m);
            }
            foreach (var m in angleToRemove)
            {
                angleMeasurements.Remove(m);
                container.Remove(m);
            }

            viewAccessor()?.Invalidate();
            MeasurementChanged?.Invoke();
        }

        /// <summary>
        /// Updates the annotation color on every held measurement (linear and angular)
        /// and triggers a single visualization refresh.
        /// </summary>
        public void UpdateAnnotationColors(Color color)
        {
            foreach (var measurement in measurements)
            {
                measurement.UpdateAnnotationColor(color);
            }

            foreach (var measurement in angleMeasurements)
            {
                measurement.UpdateAnnotationColor(color);
            }

            // No MeasurementChanged event is raised here, because only colours changed, not the
            // set of measurements.
            viewAccessor()?.Invalidate();
        }
    }
}
