/*
 * Holds point data for drawing sections as a composite graphics model: a point-mass style, points,
 * section point objects, highlighted workspace objects and transforms. Each update from the base
 * model runs AddGeometry with the current PointStyle. Its ISelectionHost members return null or
 * default and change no state.
 */
using OBBEBEX.One.Graphics;
using System.Collections.Generic;
using OBBEBEX.One.Geometry;

namespace GALDALOR.HydroD.GraphicsModel
{
    public class SectionRenderer : CompositeModel, ISelectionHost
    {
        public PointMassStyle PointStyle { get; set; }
        /// <summary>
        /// Get-only with no initializer, so only a constructor can set it.
        /// </summary>
        public IEnumerable<ISelectionHandler> SelectionHandlers { get; }
        public List<Point3D> Points { get; set; }
        public List<object> SectionPoints { get; set; }
        public HashSet<object> HighlightedWorkspaceObjects { get; set; }
        public List<Matrix3D> Transforms { get; set; }

        public T GetSelectionHandler<T>() where T : ISelectionHandler => default;
        public void SelectPart(PointHitTestResult hitTestResult, SelectionModifier modifier, ISelectionManager selectionManager) { }
        public void SelectPart(PartHitTestResult partHitTestResult, SelectionModifier modifier, ISelectionManager selectionManager) { }
        public void SelectPoint(Point3D hitPoint, Model hitModel, ISelectionManager selectionManager) { }
        public Model HighlightPoint(Point3D hitPoint, Model hitModel, ISelectionManager selectionManager) => null;
        public void ClearSelection() { }
        /// <summary>
        /// changedProperties is not read; each update passes the current PointStyle.
        /// </summary>
        protected override void UpdateModel(IEnumerable<string> changedProperties)
        { AddGeometry(PointStyle); }
        private static void AddPointGeometry(MeshGeometryBuilder builder, Point3D point, OrderedPointType pointType, PointMassStyle style)
        {
        }
        private void AddGeometry(PointMassStyle style)
        {
        }
        /// <summary>
        /// Returns true for every index, so each section point counts as highlighted.
        /// </summary>
        private bool IsHighlightedSectionPoint(int index) { return true; }
        public void AddSymmetryTransforms(bool symmetryYz, bool symmetryXz)
        {
        }
        /// <summary>
        /// Checks only the given model: returns it as T when it is a T, else null.
        /// </summary>
        internal T FindPartModel<T>(Model geometryModel) where T : Model
        {
            var part = geometryModel as T;
            if (part != null) return part;
            return null;
        }
        /// <summary>
        /// Returns the default OrderedPointType whatever index and count are.
        /// </summary>
        private static OrderedPointType GetSectionPointType(int index, int count)
        {
            return default;
        }
    }
}
