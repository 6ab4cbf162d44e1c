/*
 * Tracks the hovered point during a drag gesture. On each Delta it hit-tests the pointer position
 * and asks the host that owns the first hit model to highlight that point. It then raises
 * PointHighlighted with either the highlighted cuboid's rectangle center or the raw hit position.
 * The host remembered from the previous Delta has its preview point selection cleared whenever the
 * current Delta highlights nothing or highlights through a different host.
 */
using System;
using System.Linq;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using GALDALOR.Belvara.Commons.Workbench.UI.Visualization;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.Quantities;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization
{
    /// <summary>
    /// Handles hovering highlights in the 3D visualization.
    /// </summary>
    public class PointPreviewHandler : DragGestureHandler
    {
        /// <summary>
        /// Host that produced a highlight on the previous Delta; null when that Delta highlighted
        /// nothing.
        /// </summary>
        private ISelectionHost? lastHighlightedHost;

        internal static event Action<Point3D>? PointHighlighted;

        /// <inheritdoc/>
        public override void Delta(IVisualizationView sender, Args args)
        {
            base.Delta(sender, args);

            ISelectionHost? highlightedHost = null;
            var firstHit = sender.HitTest(args.Position).FirstOrDefault();

            if (firstHit != null)
            {
                var currentHost = GestureHandlerHelper.GetPartModelHost(firstHit.Model);
                var result = currentHost?.HighlightPoint(firstHit.Position, firstHit.Model, sender.SelectionManager);
                if (result != null)
                {
                    highlightedHost = currentHost;
                    // A cuboid result with a non-empty rectangle is reported by its rectangle
                    // center instead of the hit position; an empty rectangle falls back to the hit
                    // position.
                    if (result is CuboidModel { Rectangle.IsEmpty: false } cuboidModel)
                    {
                        PointHighlighted?.Invoke(cuboidModel.Rectangle.Center);
                    }
                    else
                    {
                        PointHighlighted?.Invoke(firstHit.Position);
                    }
                }
            }

            // Clearing only on a change keeps the preview on a host that is still highlighting; a
            // null highlightedHost here means no highlight was produced this time, whether from a
            // miss, a model without a host, or a null HighlightPoint result.
            if (lastHighlightedHost != null && highlightedHost != lastHighlightedHost)
            {
                lastHighlightedHost.SelectionHandlers.ForEach(sh => sh.PointSelection.ClearPreviewSelection());
            }

            lastHighlightedHost = highlightedHost;
        }
    }
}
