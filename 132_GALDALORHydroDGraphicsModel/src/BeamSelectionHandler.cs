/*
 * Handles beam selection for an element model renderer through two nested selectors that share the
 * outer handler's state. PointSelectionBeam turns a hit on a path label, point or sphere into a 3D
 * position. It wraps that position in a point model that keeps the hit model as a child, and finds
 * the selected node by matching the selected cuboid's corner against the handler's node positions.
 * PartSelectionBeam tracks selected and unselected SelectedModel parts and their index sets. Both
 * nested classes take the handler in their constructors and read its private fields directly, so
 * the handler's node positions must be filled before a selected point can match.
 */
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;

namespace GALDALOR.HydroD.GraphicsModel;

using GALDALOR.HydroD.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

public class BeamSelectionHandler : ISelectionHandler
{
    private static readonly Color DefaultBeamSelectionNodeColor = Color.FromArgb(255, 37, 150, 190);

    private readonly PartSelectionBeam partSelection;

    private readonly PointSelectionBeam pointSelection;

    private readonly IGraphicsFactory factory;

    /// <summary>
    /// Being a set, each position is stored once; GetSelectedPoint scans it with exact coordinate
    /// equality rather than a hash lookup.
    /// </summary>
    private readonly HashSet<Point3D> nodePositions;

    private readonly List<int> nodeIndices;

    private readonly IDictionary<int, IList<int>> beamTriangleIndices;

    public BeamSelectionHandler(ElementModelRenderer elementModelRenderer, IGraphicsFactory factory)
    {
    }

    public void ClearSelection()
    {
    }

    public IPartSelection PartSelection => null!;

    public IPointSelection PointSelection => null!;

    internal void AddBeamNode(Point3D point, int nodeIdx)
    {
    }

    internal void AddPart(MeshGeometryModel model, IList<int> triangleIndices, int assemblyIndex, int superelementNumber)
    {
    }

    internal void AddBeamTriangleIndices(int beamIdx, IList<int> indices, int offset)
    {
    }

    internal void DrawAllSelectionNodes()
    {
    }

    internal List<BillboardTextItem> GetNodeLabelItems() => null!;

    internal IDictionary<int, IList<int>> BeamTriangleIndices => null!;

    /// <summary>
    /// Point picking for beams: keeps one preview and one selected cuboid marker plus a selected
    /// node index, and reads node positions from the owning handler.
    /// </summary>
    private class PointSelectionBeam : IPointSelection
    {
        private readonly BeamSelectionHandler handler;

        private readonly IGraphicsFactory factory;

        private CuboidModel previewCuboidModel;

        private CuboidModel selectedCuboidModel;

        private int selectedNodeIndex;

        public PointSelectionBeam(ElementModelRenderer host, IGraphicsFactory factory, BeamSelectionHandler handler)
        {
            this.factory = factory;
            this.handler = handler;
        }

        /// <summary>
        /// Resolves the hit to a position by exact runtime type: a path label takes the parent
        /// path's position at its label index, while points and spheres give their own position.
        /// Because GetType().Equals is used, subclasses of these types do not match and keep the
        /// initial point.
        /// </summary>
        public Model GetNearestPointModel(Point3D hitPoint, Model hitModel, bool select = false)
        {
            var point = new Point3D();

            if (hitModel.GetType().Equals(typeof(PathLabelModel)))
            {
                var labelModel = (PathLabelModel)hitModel;

                // The label's parent is cast to PathModel, so a parent of any other type throws
                // InvalidCastException here.
                var parent = (PathModel)labelModel.Parent!;

                var pointList = parent.Positions;
                point = pointList[labelModel.LabelIndex];
            }
            else if (hitModel.GetType().Equals(typeof(PointModel)))
            {
                point = ((PointModel)hitModel).Position;
            }
            else if (hitModel.GetType().Equals(typeof(SphereModel)))
            {
                point = ((SphereModel)hitModel).Position;
            }

            // A NaN position yields null instead of a model, so callers must handle a null result.
            if (point.IsNaN())
            {
                return null!;
            }

            var model = this.GetPointModel(point, select);

            // The hit model becomes a child of the new point model, so the returned model carries
            // both the snapped point and what was actually hit.
            model.AddChild(hitModel);

            return model;
        }

        /// <summary>
        /// Finds the node whose X, Y and Z exactly equal the selected cuboid's Left, Back and
        /// Bottom; with no match, FirstOrDefault gives default(Point3D). A selected cuboid is
        /// required, otherwise this throws NullReferenceException.
        /// </summary>
        public Point3D GetSelectedPoint() => this.handler.nodePositions.FirstOrDefault(p => p.X == this.selectedCuboidModel.Rectangle.Left && p.Y == this.selectedCuboidModel.Rectangle.Back && p.Z == this.selectedCuboidModel.Rectangle.Bottom);

        public object GetSelectedInformation()
        {
            // Keeps GetSelectedPoint from dereferencing a null cuboid.
            if (this.selectedCuboidModel == null)
            {
                return null!;
            }

            var myPoint = this.GetSelectedPoint();

            // Redraws all selection nodes as a side effect before the text is returned.
            this.handler.DrawAllSelectionNodes();

            // The format 0.#### keeps up to four decimals and drops trailing zeros, so X=1.234567
            // prints as 1.2346 and X=2.0 prints as 2.
            return $"X={myPoint.X:0.####}  Y={myPoint.Y:0.####}  Z={myPoint.Z:0.####}";
        }

        public void ClearSelection()
        {
            // Only the selected cuboid is dropped; the preview stays until ClearPreviewSelection,
            // and selectedNodeIndex is not reset.
            this.selectedCuboidModel = null!;
        }

        public void ClearPreviewSelection()
        {
            this.previewCuboidModel = null!;
        }

        internal static Rect3D GetCuboidModelRectangle(Point3D point, double delta = 0) => default;

        private Model GetPointModel(Point3D point, bool select = false)
        {
            return null!;
        }
    }

    /// <summary>
    /// Part picking for beams: keeps selected and unselected parts in separate lists, each part's
    /// index set in a map keyed by SelectedModel, and the index sets of all parts.
    /// </summary>
    private class PartSelectionBeam : IPartSelection
    {
        private readonly IGraphicsFactory factory;

        private readonly BeamSelectionHandler handler;

        private readonly IList<SelectedModel> selectedParts = new List<SelectedModel>();

        private readonly IList<SelectedModel> unSelectedParts = new List<SelectedModel>();

        private readonly Dictionary<SelectedModel, IEnumerable<int>> modelIndicesMap = new();

        private readonly IList<IEnumerable<int>> allPartsVerticesIndices = new List<IEnumerable<int>>();

        public PartSelectionBeam(ElementModelRenderer host, IGraphicsFactory factory, BeamSelectionHandler handler)
        {
            this.factory = factory;
            this.handler = handler;
        }

        private IList<SelectedModel> SelectedParts => null!;

        private IList<SelectedModel> UnselectedParts => null!;

        private Dictionary<SelectedModel, IEnumerable<int>> ModelIndicesMap => null!;

        private IList<IEnumerable<int>> AllPartsVerticesIndices => null!;

        public void HandleHits(PointHitTestResult hitTestResult, SelectionModifier modifier)
        {
        }

        public void HandleHits(PartHitTestResult partHitTestResult, SelectionModifier modifier)
        {
        }

        public object GetSelectedInformation()
        {
            return null;
        }

        public IEnumerable<Model> GetSelectedPartModels()
        {
            return null!;
        }

        public void ClearSelection()
        {

        }

        internal void AddPart(MeshGeometryModel model, IList<int> triangleIndices, int assemblyIndex, int superelementNumber)
        {
        }

        /// <param name="vertexIndices">
        /// The list of selected beam vertex indices.
        /// </param>
        /// <returns>
        /// The selected beam index
        /// </returns>
        private int GetSelectedBeamIndex(IReadOnlyCollection<int> vertexIndices)
        {
            return 0;
        }

        private int GetSelectedBeamIndex(SelectedModel selectedPart)
        {
            return 0;
        }

        private void AdjustBeamVertexIndices(MeshGeometryModel model, int selectedBeamIndex, SelectionModifier modifier)
        {
        }

        private void AdjustBeamVertexIndices(MeshGeometryModel model, IList<int> beamTriangleIndices, SelectionModifier modifier)
        {
        }

        private void AdjustModelVertexIndicesImpl(SelectedModel model, IList<int> indices)
        {
        }

        private void AddToModelIndicesMap(SelectedModel model, IList<int> indices)
        {
        }

        private IList<int> GetSelectedBeamIndices() => null!;
    }
}
