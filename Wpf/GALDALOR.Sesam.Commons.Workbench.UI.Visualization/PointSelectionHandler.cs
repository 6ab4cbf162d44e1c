/*
 * Turns a completed click into a point selection. The topmost hit is passed to the host that owns
 * its model, and that host selects a point. The point reported by the host's selection handlers is
 * published as PointSelected, with the handler's selected information as Tag. When no hit yields a
 * defined point, PointDeselected is published instead. The previous host is remembered so its
 * selection can be cleared before each new click is processed.
 */
using System.Collections.Generic;
using System.Linq;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using GALDALOR.Belvara.Commons.Workbench.UI.Visualization;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using GALDALOR.Sesam.Commons.Quantities;
namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization
{
    /// <summary>
    /// Handles point selection in the 3D visualization.
    /// </summary>
    public class PointSelectionHandler : ClickGestureHandler
    {
        private readonly IEventAggregator eventAggregator;
        private readonly VisualizationViewModel visualizationViewModel;
        /// <summary>
        /// Set from every processed hit, including to null when the hit model has no host; a click
        /// with no hit leaves it unchanged.
        /// </summary>
        private ISelectionHost? latestSelectionHost;

        /// <summary>
        /// Initializes a new instance of the <see cref="PointSelectionHandler"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="visualizationViewModel">Visualization view model.</param>
        public PointSelectionHandler(IEventAggregator eventAggregator, VisualizationViewModel visualizationViewModel)
        {
            this.eventAggregator = eventAggregator;
            this.visualizationViewModel = visualizationViewModel;
        }

        /// <inheritdoc/>
        public override void Completed(IVisualizationView sender, Args args)
        {
            // Take(1) keeps only the first hit, so the loop below runs at most once.
            var hits = sender.HitTest(args.Position).Take(1);
            ClearSelection(hits);
            var foundNode = false;
            foreach (var hit in hits)
            {
                latestSelectionHost = GestureHandlerHelper.GetPartModelHost(hit.Model);
                if (latestSelectionHost != null)
                {
                    latestSelectionHost.SelectPoint(hit.Position, hit.Model, sender.SelectionManager);

                    var selectedPosition = default(Position3D);
                    object? tag = null;
                    var isPointSelected = false;
                    // Every handler is checked without stopping, so when more than one reports a
                    // defined point, the last one's position and tag are published.
                    foreach (var handler in latestSelectionHost.SelectionHandlers)
                    {
                        if (handler.PointSelection != null)
                        {
                            var position = handler.PointSelection.GetSelectedPoint();
                            if (!Point3D.IsUndefined(position))
                            {
                                // The position is stamped with the length unit from ViewSetting.
                                selectedPosition = new Position3D(position.X, position.Y, position.Z, GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.LengthUnit);
                                tag = handler.PointSelection.GetSelectedInformation();
                                isPointSelected = true;
                            }
                        }
                    }

                    if (isPointSelected)
                    {
                        eventAggregator.Publish(new PointSelected() { Position = selectedPosition, Tag = tag });
                        foundNode = true;
                    }
                }
            }

            // Also reached when the click hit nothing, hit a model without a host, or no handler
            // reported a defined point.
            if (!foundNode)
            {
                eventAggregator.Publish(new PointDeselected());
            }
        }

        /// <summary>
        /// Before any host has been remembered, the new hit's host is cleared instead. Afterwards
        /// only the remembered host is cleared, even when the new hit belongs to another host.
        /// </summary>
        private void ClearSelection(IEnumerable<PointHitTestResult> hits)
        {
            if (latestSelectionHost == null)
            {
                var hit = hits.FirstOrDefault();
                if (hit != null)
                {
                    var currentHost = GestureHandlerHelper.GetPartModelHost(hit.Model);
                    currentHost?.ClearSelection();
                }
            }
            else
            {
                latestSelectionHost.ClearSelection();
            }
        }
    }
}
