/*
 * Turns a completed click into a part selection. The first hit under the pointer goes to the host
 * that owns its model, and that host selects the part. The resulting part, assembly and
 * superelement numbers are then published as a PartSelected event and pushed to the visualization
 * view model. The host from the last click is remembered, so its selection and the view model's
 * selected parts are cleared when a click lands on empty space or on a different host.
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
    /// Handles part selection in the 3D visualization.
    /// </summary>
    public class PartSelectionHandler : ClickGestureHandler
    {
        private readonly IEventAggregator eventAggregator;
        private readonly VisualizationViewModel visualizationViewModel;
        /// <summary>
        /// Host that handled the previous click; it is replaced when a hit belongs to another host,
        /// including by null when the hit model has no host.
        /// </summary>
        private ISelectionHost? latestSelectionHost;

        /// <summary>
        /// Initializes a new instance of the <see cref="PartSelectionHandler"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="visualizationViewModel">Visualization view model.</param>
        public PartSelectionHandler(IEventAggregator eventAggregator, VisualizationViewModel visualizationViewModel)
        {
            this.eventAggregator = eventAggregator;
            this.visualizationViewModel = visualizationViewModel;
        }

        /// <inheritdoc/>
        public override void Completed(IVisualizationView sender, Args args)
        {
            var modifier = SelectionUtils.GetModifier(args.Modifiers);
            var firstHit = sender.HitTest(args.Position).FirstOrDefault();
            // The view's selection manager is emptied before the hit is handled, and the host then
            // selects into it afresh.
            sender.SelectionManager.ClearSelection();
            HandlePartHits(sender, firstHit, modifier);
        }

        /// <summary>
        /// Takes a hit that has already been chosen. A null hit, meaning a click on empty space,
        /// clears the remembered host's selection and the view model, and publishes no event.
        /// </summary>
        internal void HandlePartHits(IVisualizationView sender, HitTestResult? hit, SelectionModifier modifier)
        {
            if (hit == null)
            {
                latestSelectionHost?.ClearSelection();
                visualizationViewModel?.ClearSelectedParts();
                return;
            }

            var currentHost = GestureHandlerHelper.GetPartModelHost(hit.Model);
            // Switching hosts clears the old host first, so selections from two hosts are never
            // combined.
            if (latestSelectionHost != currentHost)
            {
                latestSelectionHost?.ClearSelection();
                latestSelectionHost = currentHost;
                visualizationViewModel?.ClearSelectedParts();
            }

            if (latestSelectionHost == null)
            {
                return;
            }

            // Only point hits carry the position that SelectPart and the published event need;
            // other hit kinds return after the clearing above.
            if (hit is not PointHitTestResult pointHit)
            {
                return;
            }

            latestSelectionHost.SelectPart(pointHit, modifier, sender.SelectionManager);

            ProcessPartHits(pointHit);
        }

        /// <summary>
        /// Uses the first handler whose part selection returns a non-empty list of (part, assembly,
        /// superelement) tuples. If none does, the last result is kept. The as cast yields null for
        /// any other return type, and a null or empty list both end in empty arrays.
        /// </summary>
        private void ProcessPartHits(PointHitTestResult ph)
        {
            IList<(int partNumber, int assemblyIndex, int superElementNo)>? selectedInformation = null;
            foreach (var handler in latestSelectionHost!.SelectionHandlers)
            {
                if (handler.PartSelection != null)
                {
                    selectedInformation = handler.PartSelection.GetSelectedInformation() as IList<(int partNumber, int assemblyIndex, int superElementNo)>;
                    if (selectedInformation is { Count: > 0 })
                    {
                        break;
                    }
                }
            }

            // The three arrays are parallel, with index i of each taken from the same tuple. For
            // example, [(12, 0, 3), (15, 1, 3)] gives parts [12, 15], assemblies [0, 1] and
            // superelements [3, 3].
            int[] selectedParts = selectedInformation?.Select(e => e.partNumber).ToArray() ?? [];
            int[] selectedAssemblyIndex = selectedInformation?.Select(e => e.assemblyIndex).ToArray() ?? [];
            int[] selectedSuperElementNumber = selectedInformation?.Select(e => e.superElementNo).ToArray() ?? [];

            eventAggregator.Publish(new PartSelected
            {
                Position = new Position3D(ph.Position.X, ph.Position.Y, ph.Position.Z),
                SelectedParts = selectedParts,
                SelectedAssemblyIndices = selectedAssemblyIndex,
                SelectedSuperElementNumber = selectedSuperElementNumber,
            });

            visualizationViewModel?.SetSelectedParts(selectedParts, selectedAssemblyIndex, selectedSuperElementNumber);
        }

    }
}
