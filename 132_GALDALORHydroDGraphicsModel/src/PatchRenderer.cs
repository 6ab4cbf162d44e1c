/*
 * Holds the inputs for drawing a patch as a composite graphics model: a panel style, patch section
 * data, a segment count and transforms. Each update from the base model runs the mesh step with
 * the current PatchStyle. Its ISelectionHost members return null or default and change no state.
 */
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using System.Collections.Generic;

namespace GALDALOR.HydroD.GraphicsModel
{
    public class PatchRenderer : CompositeModel, ISelectionHost
    {
        public PanelStyle PatchStyle { get; set; }
        public List<PatchSectionData> PatchSections { get; set; }
        public int NumberOfSegments { get; set; }
        public List<Matrix3D> Transforms { get; set; }

        /// <summary>
        /// This explicit interface property and the public one below both return null, not an empty
        /// sequence, so callers must check before enumerating.
        /// </summary>
        IEnumerable<ISelectionHandler> ISelectionHost.SelectionHandlers => null;

        public IEnumerable<ISelectionHandler> SelectionHandlers => null;

        public T GetSelectionHandler<T>() where T : ISelectionHandler => default;
        public void SelectPart(PointHitTestResult hitTestResult, SelectionModifier modifier, ISelectionManager selectionManager) { }
        public void SelectPart(PartHitTestResult partHitTestResult, SelectionModifier modifier, ISelectionManager selectionManager) { }
        public void SelectPoint(Point3D hitPoint, Model hitModel, ISelectionManager selectionManager) { }
        public Model HighlightPoint(Point3D hitPoint, Model hitModel, ISelectionManager selectionManager) => null;
        public void ClearSelection() { }

        public void AddSymmetryTransforms(bool symmetryYz, bool symmetryXz)
        {
        }
        /// <summary>
        /// changedProperties is not read; every update passes whatever PatchStyle holds then.
        /// </summary>
        protected override void UpdateModel(IEnumerable<string> changedProperties)
        { CreatePatchMesh(PatchStyle); }
        private void CreatePatchMesh(PanelStyle style)
        {
        }
        /// <summary>
        /// Returns null for any points and segment count.
        /// </summary>
        public static List<Point3D> GetSegments(List<Point3D> sectionPoints, int nSegments)
        {
            return null;
        }
    }
}
