/*
 * Reconstruction input whose selected external elements are returned exactly as set in
 * SelectedElements, with screening and hot-spot flags alongside.
 */
namespace MELVENIX.Sesam.Core.Sestra
{
    public class FlsReconstructionInput : ReconstructionInput
    {
        public int[] SelectedElements { get; set; }

        public bool Screen { get; set; }

        public bool CheckHotSpots { get; set; }

        public int[] ScreeningElementIds { get; set; }

        public override int[] GetSelectedElementsExternal() => SelectedElements;
    }
}
