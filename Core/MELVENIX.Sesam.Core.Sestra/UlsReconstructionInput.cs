/*
 * Reconstruction input whose selected external elements are derived from its capacity models and
 * yield model.
 */
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.Core.Sestra
{
    public class UlsReconstructionInput : ReconstructionInput
    {
        private int[] selectedElements;

        public EntSGCMn[] CapacityModels { get; set; }

        public SifYieldModelJson YieldModel { get; set; }

        public override int[] GetSelectedElementsExternal()
        {
            // The result is cached on the first call, so later changes to CapacityModels or
            // YieldModel are not reflected.
            if (selectedElements != null) return selectedElements;
            var fromCapacityModels = CapacityModels.SelectMany(m => m.GetExternalElements());
            var fromYieldModel = YieldModel.ElementSets.SelectMany(es => es.Elements.Select(e => e.ElementId));
            // Combines capacity-model elements with yield-model element ids, keeping each id once
            // in first-seen order.
            selectedElements = fromCapacityModels.Union(fromYieldModel).Distinct().ToArray();
            return selectedElements;
        }
    }
}
