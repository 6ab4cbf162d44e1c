/*
 * Builds a flat list of child graphics models (beams, node markers and labels, hydro pressure
 * arrows, plates, solids, point masses and sets) from a super element model. UpdateModel rebuilds
 * everything from scratch: it clears three working lists, creates two fresh selection handlers,
 * walks every hierarchy node of every super element with that node's transform, then joins the
 * lists into Children and passes the result to each handler. Setting Model or calling SetLoadCase
 * invalidates the model only when the load case pair actually changes. Selection and highlight
 * calls are routed to the handler stored under the requested handler type, under a lock on the
 * handler dictionary.
 */
using System.Globalization;
using System.Numerics;
using System.Text;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using GALDALOR.Sesam.Commons.ElementModel;
using GALDALOR.Sesam.Commons.Geometry.Evaluation;
using Point3D = OBBEBEX.One.Geometry.Point3D;

namespace GALDALOR.HydroD.GraphicsModel;

public class ElementModelRenderer : CompositeModel, ISelectionHost
{
    /// <summary>
    /// Keyed by concrete handler type, so there is at most one handler per type; UpdateModel
    /// replaces both entries on every rebuild.
    /// </summary>
    private readonly Dictionary<Type, ISelectionHandler> _selectionHandlers = new();

    /// <summary>
    /// Beam cylinders, wireframes and beam models; placed first in Children.
    /// </summary>
    private List<Model> _beamMaterialGroup = [];

    /// <summary>
    /// Point mass cylinders; placed after the beam group in Children.
    /// </summary>
    private List<Model> _pointMassMaterialGroup = [];

    /// <summary>
    /// Every other child model (labels, panels, arrows, sets); placed last in Children.
    /// </summary>
    private List<Model> _children = [];

    private SuperElementModel _model;

    public BeamStyle BeamStyle { get; set; }

    /// <summary>
    /// Receives the hierarchy node, super element and element; each use treats null as "keep every
    /// element". AddPointMasses passes a null hierarchy node.
    /// </summary>
    public Func<SuperElementHierarchyNode, SuperElement, Element, bool> ElementFilter { get; set; }

    /// <summary>
    /// Decides which beams count when collecting beams attached to nodes; null accepts all beams.
    /// </summary>
    public Func<SuperElementHierarchyNode, SuperElement, Element, bool> BeamsForNodesFilter { get; set; }

    public HydroPressureArrowStyle HydroPressureArrowStyle { get; set; }

    /// <summary>
    /// Overwritten on each rebuild with log10(1 + number of super elements with a structure model):
    /// 0 super elements gives 0, 9 gives 1.0, 99 gives 2.0.
    /// </summary>
    public double LineThicknessScaling { get; set; }

    public SuperElementModel Model
    {
        get => _model;

        set
        {
            // The model is stored before the load case is reset, so any rebuild triggered below
            // already sees the new model.
            _model = value;
            // Resets to load case 1 with no dummy case; if LoadCase is already 1 and the dummy is
            // already null, nothing is invalidated.
            SetLoadCase(1);
        }
    }

    public int LoadCase { get; set; }

    /// <summary>
    /// When set and present among the condition groups, this load case takes priority over LoadCase
    /// for hydro pressure arrows.
    /// </summary>
    public int? DummyHydroPressureLoadCase { get; private set; }

    public NodeStyle NodeStyle { get; set; }

    public PanelStyle PlateStyle { get; set; }

    public PointMassStyle PointMassStyle { get; set; }

    public bool ShowBeams { get; set; } = true;

    public bool ShowBeamsAsWireframe { get; set; } = true;

    public bool ShowHydroPressureArrows { get; set; } = true;

    public bool ShowNodes { get; set; } = true;

    public bool ShowBeamNodeLabels { get; set; } = true;

    public bool ShowPlates { get; set; } = true;

    public bool ShowPointMasses { get; set; } = true;

    public bool ShowSolids { get; set; } = true;

    public PanelStyle SolidStyle { get; set; }

    /// <summary>
    /// Filled only by AddSymmetryTransforms, which appends and never clears.
    /// </summary>
    public List<Matrix3D> Transforms { get; } = [];

    public bool ShowSets { get; set; } = true;

    public IEnumerable<ISelectionHandler> SelectionHandlers => _selectionHandlers.Values;

    public bool ShowOnlyNodesConnectedToBeams { get; set; }

    /// <summary>
    /// Both values are compared before being stored, so the model is invalidated once at most, even
    /// when both change.
    /// </summary>
    public void SetLoadCase(int lc, int? dummyHydroPressureLc = null)
    {
        var hydroPressureChanged = false;

        if (LoadCase != lc)
        {
            LoadCase = lc;

            hydroPressureChanged = true;
        }

        if (DummyHydroPressureLoadCase != dummyHydroPressureLc)
        {
            DummyHydroPressureLoadCase = dummyHydroPressureLc;

            hydroPressureChanged = true;
        }

        // Calls that repeat the current pair leave the model untouched.
        if (hydroPressureChanged)
        {
            InvalidateModel(getModel: true, "LoadCase");
        }
    }

    /// <summary>
    /// With both flags set, three matrices are appended in the order YZ, YZ×XZ, XZ; with one flag
    /// set, only that reflection is appended. Calling again appends duplicates.
    /// </summary>
    public void AddSymmetryTransforms(bool symmetryYz, bool symmetryXz)
    {
        if (symmetryYz)
        {
            Transforms.Add(Transform.ReflectionYz);
        }

        if (symmetryYz && symmetryXz)
        {
            Transforms.Add(Transform.ReflectionYz * Transform.ReflectionXz);
        }

        if (symmetryXz)
        {
            Transforms.Add(Transform.ReflectionXz);
        }
    }

    /// <summary>
    /// Linear scan under the same lock that UpdateModel holds while notifying handlers. Before the
    /// first UpdateModel the dictionary is empty, so this returns null.
    /// </summary>
    public T GetSelectionHandler<T>() where T : ISelectionHandler
    {
        lock (_selectionHandlers)
        {
            foreach (var handler in _selectionHandlers.Values)
            {
                if (handler is T t)
                {
                    return t;
                }
            }

            return default;
        }
    }

    /// <summary>
    /// Reduces a point hit to a part hit. Contour and vertex hits pass on their PartHit. Face hits
    /// on a BorderModel that is a direct child of this renderer also pass on their PartHit. Other
    /// face hits are themselves treated as part hits.
    /// </summary>
    public void SelectPart(PointHitTestResult hitTestResult, SelectionModifier modifier, ISelectionManager selectionManager)
    {
        switch (hitTestResult)
        {
            case ContourHitTestResult contourHit:
                SelectPart(contourHit.PartHit, modifier, selectionManager);
                break;
            case FaceHitTestResult faceHit:
                if (faceHit.Model is BorderModel && faceHit.Model.Parent == this)
                {
                    SelectPart(faceHit.PartHit, modifier, selectionManager);
                }
                else
                {
                    SelectPart((PartHitTestResult)faceHit, modifier, selectionManager);
                }
                break;
            case VertexHitTestResult vertexHit:
                SelectPart(vertexHit.PartHit, modifier, selectionManager);
                break;
            default:
                // The cast throws InvalidCastException for a hit type that is not a
                // PartHitTestResult.
                SelectPart((PartHitTestResult)hitTestResult, modifier, selectionManager);
                break;
        }

        // Rebuilds the whole scene synchronously with no changed property names after every
        // selection.
        UpdateModel(null);
    }

    /// <summary>
    /// Models that are themselves selectable parts go straight to the default handler. Anything
    /// else is resolved to its nearest BeamModel ancestor; if there is none, nothing is selected.
    /// </summary>
    public void SelectPart(PartHitTestResult partHitTestResult, SelectionModifier modifier, ISelectionManager selectionManager)
    {
        if (partHitTestResult.Model is BeamModel or NodeModel or PlateModel or PointMassModel or SolidModel or TextModel)
        {
            GetSelectionHandler<DefaultSelectionHandler>().Select(partHitTestResult.Model, modifier, selectionManager);

            return;
        }

        if (FindPartModel<BeamModel>(partHitTestResult.Model) is Model beamAsModel)
        {
            GetSelectionHandler<DefaultSelectionHandler>().Select(beamAsModel, modifier, selectionManager);
        }
    }

    /// <summary>
    /// Point-level selection and highlighting only go through the beam handler.
    /// </summary>
    public void SelectPoint(Point3D hitPoint, Model hitModel, ISelectionManager selectionManager)
    {
        GetSelectionHandler<BeamSelectionHandler>().SelectPoint(hitPoint, hitModel, selectionManager);
    }

    public Model HighlightPoint(Point3D hitPoint, Model hitModel, ISelectionManager selectionManager)
    {
        return GetSelectionHandler<BeamSelectionHandler>().HighlightPoint(hitPoint, hitModel, selectionManager);
    }

    /// <summary>
    /// Both handlers must exist, so this depends on UpdateModel having run at least once.
    /// </summary>
    public void ClearSelection()
    {
        GetSelectionHandler<BeamSelectionHandler>().ClearSelection();
        GetSelectionHandler<DefaultSelectionHandler>().ClearSelection();
    }

    /// <summary>
    /// Returns geometryModel itself if it is a T, otherwise the closest T found by following
    /// Parent, or null. The outer loop runs once because both paths return.
    /// </summary>
    internal T FindPartModel<T>(Model geometryModel) where T : Model
    {
        while (true)
        {
            for (var model = geometryModel; model != null; model = model.Parent)
            {
                if (model is T t)
                {
                    return t;
                }
            }

            return null;
        }
    }

    protected override void UpdateModel(IEnumerable<string> changedProperties)
    {
        // Materialized once so the sequence is not enumerated more than once; null stays null.
        changedProperties = changedProperties?.ToArray();

        // Without a model the previous Children are kept unchanged.
        if (Model == null)
        {
            return;
        }

        // Each rebuild starts from empty lists, so models from the previous build are dropped.
        _beamMaterialGroup = [];
        _pointMassMaterialGroup = [];
        _children = [];

        LineThicknessScaling = Math.Log10(1 + Model.SuperElementsWithStructureModel.Count);

        // Handlers must be replaced before the Add* calls below, because those calls fetch
        // handlers by type and attach them to new models.
        _selectionHandlers[typeof(DefaultSelectionHandler)] = new DefaultSelectionHandler
        {
            BeamStyle = BeamStyle
        };

        _selectionHandlers[typeof(BeamSelectionHandler)] = new BeamSelectionHandler
        {
            PartStyle = BeamStyle
        };

        // Color maps are set up from the model and BeamStyle before any beam model is created.
        InitializeColorMaps();

        // All five styles must be non-null here. Setting the back side color to the front side
        // color makes both faces of a part render alike.
        NodeStyle.PartBackPointShowIfOnBackSide = false;
        PartStyle[] styles =
        [
            BeamStyle,
            NodeStyle,
            PlateStyle,
            PointMassStyle,
            SolidStyle
        ];

        foreach (var style in styles)
        {
            style.PartBackSideColor = style.PartFrontSideColor;
        }

        // AddBeamNodeLabels itself loops over every super element and hierarchy node, so this flag
        // limits it to a single call per rebuild.
        var beamNodeLabelsAdded = false;

        foreach (var superElement in Model.SuperElementsWithStructureModel)
        {
            foreach (var hierarchyNode in superElement.HierarchyNodes)
            {
                // A hierarchy node without its own transform is drawn untransformed.
                var transform = hierarchyNode.Transform ?? Matrix3D.Identity;

                if (ShowBeams)
                {
                    AddBeams(hierarchyNode, superElement, transform, BeamStyle, ShowBeamsAsWireframe);
                }

                // Not guarded here; the method checks ShowHydroPressureArrows and the model type
                // itself.
                AddHydroPressureArrows(hierarchyNode, superElement, transform, HydroPressureArrowStyle);

                if (ShowNodes)
                {
                    // AddNodes also returns early when ShowOnlyNodesConnectedToBeams is set; the
                    // node labels are still added in that case.
                    AddNodes(superElement, transform);
                    AddNodeLabels(hierarchyNode, superElement, transform, NodeStyle);
                }
                else if (ShowBeamNodeLabels && !beamNodeLabelsAdded)
                {
                    AddBeamNodeLabels(NodeStyle);
                    beamNodeLabelsAdded = true;
                }

                if (ShowPlates)
                {
                    // Plates and solids share the panel path and differ only in element type and
                    // style.
                    AddPanels<Plate>(hierarchyNode, superElement, transform, PlateStyle);
                }

                if (ShowPointMasses)
                {
                    AddPointMasses(superElement, transform, PointMassStyle);
                    // Point mass labels use the hierarchy node, while AddPointMasses above ignores
                    // it.
                    AddElementLabels<PointMass>(hierarchyNode, superElement, transform, PointMassStyle);
                }

                if (ShowSolids)
                {
                    AddPanels<Solid>(hierarchyNode, superElement, transform, SolidStyle);
                }
            }
        }

        // Hierarchy nodes are created only after the loop above has used the existing ones, and
        // before AddSuperElement reads HierarchyNodes.First(), which throws if a super element has
        // none.
        _model.CreateSuperElementHierarchyNodes();

        foreach (var model in Model.SuperElementsWithStructureModel)
        {
            AddSuperElement(model.HierarchyNodes.First(), model, Matrix3D.Identity);
        }

        // The order fixes the draw list: beam group, then point masses, then everything else.
        Children =
        [
            .. _beamMaterialGroup,
            .. _pointMassMaterialGroup,
            .. _children
        ];

        // Each handler receives the new Children while the lock is held, so GetSelectionHandler
        // cannot run during notification.
        lock (_selectionHandlers)
        {
            foreach (var selectionHandler in _selectionHandlers.Values)
            {
                // ReSharper disable once CoVariantArrayConversion
                selectionHandler.OnRootModelChanged(Children);
            }
        }
    }

    private void InitializeColorMaps()
    {
        StructuralElementVisualizationHandler.InitializeColorMaps(Model, BeamStyle);
    }

    /// <summary>
    /// Yields lazy chunks. After each yield, the remainder is materialized with ToList so later
    /// chunks do not repeat earlier skips. For 2500 items at 1000 per chunk, it yields chunks of
    /// 1000, 1000 and 500. Empty input yields one empty chunk.
    /// </summary>
    private static IEnumerable<IEnumerable<T>> PartitionItems<T>(IEnumerable<T> items, int itemsPerChunk)
    {
        while (true)
        {
            yield return items.Take(itemsPerChunk);

            items = items.Skip(itemsPerChunk).ToList();

            if (!items.Any())
            {
                break;
            }
        }
    }

    /// <summary>
    /// First adds node marker cylinders through SetupBeamNodePositions. It then adds one wireframe
    /// or one solid beam model for each instantiated beam that passes the filter. One StringBuilder
    /// is shared by every beam model created in a call.
    /// </summary>
    private void AddBeams(SuperElementHierarchyNode hn, SuperElement se, Matrix3D transform, BeamStyle style, bool showBeamAsWireFrame)
    {
        var elementFilter = ElementFilter ?? ((_, _, _) => true);
        var structureModel = (StructuralElementModel)se.StructureModel;
        var selectionHandler = GetSelectionHandler<BeamSelectionHandler>();

        SetupBeamNodePositions(hn, se, transform);

        var labelText = new StringBuilder();

        // Beams are instantiated with the hierarchy node's transform before filtering, so the
        // filter sees instances, not source beams.
        foreach (var beam in structureModel.Beams.Select(b => b.Value.Instantiate(structureModel, se, hn, transform)))
        {
            if (!elementFilter(hn, se, beam))
            {
                continue;
            }

            if (showBeamAsWireFrame)
            {
                _beamMaterialGroup.Add(new BeamWireframe(beam, style, selectionHandler, labelText, null));
            }
            else
            {
                _beamMaterialGroup.Add(
                    new BeamFromBeamModel(beam, style, selectionHandler, labelText));
            }
        }
    }

    /// <summary>
    /// For each source beam found among the filtered node beams, adds a cylinder from its source
    /// points to its instantiated points with a constant value of 0.01.
    /// </summary>
    private void SetupBeamNodePositions(SuperElementHierarchyNode hn, SuperElement se, Matrix3D transform)
    {
        var beamsForNode = GetBeamsUsingBeamsForNodesFilter(hn, se);
        var structureModel = (StructuralElementModel)se.StructureModel;

        foreach (var beam in structureModel.Beams.Values)
        {
            if (!beamsForNode.Contains(beam))
            {
                continue;
            }

            var inst = beam.Instantiate(structureModel, se, hn, transform);

            _beamMaterialGroup.Add(new CylinderModel(new ConstantPointCollection(beam.Points),
                new ConstantPointCollection(inst.Points.Select(x => x).ToList()),
                new ConstantDoubleCollection(new List<double>(1) { 0.01 })));
        }
    }

    /// <summary>
    /// Maps each beam to the first "StructureBeamCoordinateSys" group under the first group key
    /// that lists it. Only keys whose groups include such a group are scanned, their element
    /// indices are intersected with beam keys, and GroupBy keeps the first key per beam. Unlike
    /// AddBeams, it adds no node cylinders.
    /// </summary>
    private void AddBeamsAsWireframe(SuperElementHierarchyNode hn, SuperElement se, Matrix3D transform, BeamStyle style)
    {
        var elementFilter = ElementFilter ?? ((_, _, _) => true);
        var structureModel = (StructuralElementModel)se.StructureModel;
        var selectionHandler = GetSelectionHandler<BeamSelectionHandler>();

        var beamNodeLookup = se.ElementModel.Groups
            .Where(x => x.Value.FirstOrDefault(g => g.Category == "StructureBeamCoordinateSys") != null)
            .SelectMany(
                x => x.Value.Where(g => g.Elements != null).SelectMany(g => g.Elements)
                    .Intersect(se.ElementModel.Beams.Select(b => b.Key))
                    .Select(y => new KeyValuePair<Beam, int>(se.ElementModel.Beams[y], x.Key))).GroupBy(x => x.Key)
            .Select(x => x.First())
            .Select(x => new KeyValuePair<Beam, object>(x.Key, se.ElementModel.Groups[x.Value].FirstOrDefault(g => g.Category == "StructureBeamCoordinateSys")))
            .ToDictionary(x => x.Key, x => x.Value);

        var labelText = new StringBuilder();

        foreach (var beam in structureModel.Beams.Select(b => b.Value.Instantiate(structureModel, se, hn, transform)))
        {
            if (!elementFilter(hn, se, beam))
            {
                continue;
            }

            _beamMaterialGroup.Add(new BeamWireframe(beam, style, selectionHandler, labelText, beamNodeLookup));
        }
    }

    /// <summary>
    /// Places one billboard label at the center of the first mesh of every filtered element of type
    /// T. Every element of T must have at least one mesh.
    /// </summary>
    private void AddElementLabels<T>(SuperElementHierarchyNode hn, SuperElement se, Matrix3D transform, ElementStyle style) where T : Element
    {
        var elementFilter = ElementFilter ?? ((_, _, _) => true);

        var labelItems =
            GetElementsOfType<T>(hn, se)
                .Where(e => elementFilter(hn, se, e))
                .Select(e => new BillboardTextItem(e.Meshes[0].GetCenter(), LabelUtil.GetLabel(e)))
                .ToList();

        AddTextItems(labelItems, transform, style.LabelStyle);
    }

    private void AddElementLabelsBillboard<T>(SuperElementHierarchyNode hn, SuperElement se, Matrix3D transform, ElementStyle style) where T : Element
    {
        var elementFilter = ElementFilter ?? ((_, _, _) => true);

        var labelItems =
            GetElementsOfType<T>(hn, se)
                .Where(e => elementFilter(hn, se, e))
                .Select(e => new BillboardTextItem(e.Meshes[0].GetCenter(), LabelUtil.GetLabel(e)))
                .ToList();

        AddTextItems(labelItems, transform, style.LabelStyle);
    }

    /// <summary>
    /// Same selection as the billboard variant, but it builds oriented text items and so calls the
    /// oriented AddTextItems overload.
    /// </summary>
    private void AddElementLabelsOriented<T>(SuperElementHierarchyNode hn, SuperElement se, Matrix3D transform, ElementStyle style) where T : Element
    {
        var elementFilter = ElementFilter ?? ((_, _, _) => true);

        var labelItems =
            GetElementsOfType<T>(hn, se)
                .Where(e => elementFilter(hn, se, e))
                .Select(e => new OrientedTextItem(e.Meshes[0].GetCenter(), LabelUtil.GetLabel(e)))
                .ToList();

        AddTextItems(labelItems, transform, style.LabelStyle);
    }

    /// <summary>
    /// Splits the labels into TextModels of at most labelsPerModel items, transforming positions
    /// here; 2500 labels give three TextModels.
    /// </summary>
    private void AddTextItems(List<BillboardTextItem> labelItems, Matrix3D transform, LabelStyle style, int labelsPerModel = 1000)
    {
        foreach (var subLabelItems in PartitionItems(labelItems, labelsPerModel))
        {
            var textModel = new TextModel(subLabelItems.Select(l => new BillboardTextItem(l.Position * transform, l.Text)).ToList()) { Style = style };

            _children.Add(textModel);
        }
    }

    private void AddTextItems(List<OrientedTextItem> labelItems, Matrix3D transform, LabelStyle style, int labelsPerModel = 1000)
    {
        foreach (var subLabelItems in PartitionItems(labelItems, labelsPerModel))
        {
            // The extra delegate maps each item to a point by casting its position to NormalVector
            // and applying the same transform.
            var textModel = new TextModel(subLabelItems.Select(l => new OrientedTextItem(l.Position * transform, l.Text)).ToList(), l => new Point((NormalVector)l.Position * transform)) { Style = style };

            _children.Add(textModel);
        }
    }

    private void AddHydroPressureArrows(SuperElementHierarchyNode hn, SuperElement se, Matrix3D transform, HydroPressureArrowStyle style)
    {
        // Arrows are drawn only for structure models, and only while the flag is on.
        if (!ShowHydroPressureArrows || Model.ModelType != ModelType.Structure)
        {
            return;
        }

        var elementFilter = ElementFilter ?? ((_, _, _) => true);

        var arrows = new List<Model>();

        var conditionModel = se.ConditionModel;

        var elementModel = se.ElementModel;

        if (elementModel == null)
        {
            return;
        }

        int lc;

        // Uses the dummy load case if it exists in the condition groups, then LoadCase if it
        // exists; with neither, no arrows are added.
        if (DummyHydroPressureLoadCase.HasValue && conditionModel.Groups.ContainsKey(DummyHydroPressureLoadCase.Value))
        {
            lc = DummyHydroPressureLoadCase.Value;
        }
        else if (conditionModel.Groups.ContainsKey(LoadCase))
        {
            lc = LoadCase;
        }
        else
        {
            return;
        }

        var group = conditionModel.Groups[lc];

        foreach (var load in group.OfType<DistributedHydroLoad>())
        {
            foreach (var curve in load.Curves)
            {
                // Keeps a curve only when its key is a Beam that either has no conditions or has
                // no Dummy condition among them.
                if (!(curve.Key is Beam beam && (!elementModel.Conditions.ContainsKey(beam.ElementIndex) ||
                                                 elementModel.Conditions[beam.ElementIndex].All(c => !(c is Dummy)))))
                {
                    continue;
                }

                if (!elementFilter(hn, se, beam))
                {
                    continue;
                }

                arrows.Add(new HydroPressureArrowModel(beam, curve.Value, style, transform));
            }
        }

        foreach (var load in group.OfType<HydroLoad>())
        {
            // Each HydroLoad key entry is a triple that is turned directly into an arrow;
            // ElementFilter is not applied here.
            foreach (var arrow in load.Key.Select(l => new HydroPressureArrowModel(l.Item1, l.Item2, l.Item3, style, transform)))
            {
                arrows.Add(arrow);
            }
        }

        // An InstanceModel holding all the arrows and an ArrowModel with empty point collections
        // and the style thickness are added only when at least one arrow exists.
        if (arrows.Count > 0)
        {
            _children.Add(new InstanceModel(arrows));
            _children.Add(new ArrowModel(new ConstantPointCollection(), new ConstantPointCollection(), new ConstantDoubleCollection(new List<double>(1) { style.Thickness })));
        }
    }

    /// <summary>
    /// Runs over every super element at once. Unlike the main loop, it skips hierarchy nodes
    /// without a transform instead of using the identity matrix.
    /// </summary>
    private void AddBeamNodeLabels(NodeStyle style)
    {
        var labelItems = new List<Model>();

        var elementFilter = ElementFilter ?? ((_, _, _) => true);

        foreach (var superElement in Model.SuperElementsWithStructureModel)
        {

            foreach (var hierarchyNode in superElement.HierarchyNodes)
            {
                if (hierarchyNode.Transform == null)
                {
                    continue;
                }

                var structuralElementModel = (StructuralElementModel)superElement.StructureModel;
                foreach (var beam in structuralElementModel.Beams.Where(b => elementFilter(hierarchyNode, superElement, b.Value)))
                {
                    // The instance's first and last points become markers whose handles use
                    // positions (0, 0) and (1, 0), which tie each marker to one beam end.
                    var beamInstance = beam.Value.Instantiate(structuralElementModel, superElement, hierarchyNode, hierarchyNode.Transform.Value);

                    _beamMaterialGroup.Add(new CylinderModel(new ConstantPointCollection(beam.Value.Points),
                        new ConstantPointCollection(beamInstance.Points),
                        new ConstantDoubleCollection(new List<double>(1) { 0.01 })));

                    labelItems.Add(new PointModel(beamInstance.Points[0]) { PointSize = style.PointSize, Style = style, PartHandle = new Handle(beamInstance, beamInstance.Position(0, 0)) });

                    labelItems.Add(new PointModel(beamInstance.Points[^1]) { PointSize = style.PointSize, Style = style, PartHandle = new Handle(beamInstance, beamInstance.Position(1, 0)) });
                }
            }
        }

        // All end markers go into a single InstanceModel, even when the list is empty.
        _children.Add(new InstanceModel(labelItems));
    }

    /// <summary>
    /// For beam hierarchy nodes, it labels the points used by beams when the first beam using each
    /// point passes BeamsForNodesFilter. Otherwise it labels the first point of each node that
    /// passes ElementFilter and has exactly one non-empty mesh. The label text is the transformed
    /// point formatted with the invariant culture.
    /// </summary>
    private void AddNodeLabels(SuperElementHierarchyNode hn, SuperElement se, Matrix3D transform, NodeStyle style)
    {
        var nodeFilter = ElementFilter ?? ((_, _, _) => true);
        var beamsForNodesFilter = BeamsForNodesFilter ?? ((_, _, _) => true);
        var pointSet = hn.IsBeamHierarchyNode
            ? se.Points.Where((_, i) => se.StructureModel.GetBeamsUsingPoints().ContainsKey(i) && (beamsForNodesFilter(hn, se, (Element)se.StructureModel.GetBeamsUsingPoints()[i].First())))
            : from n in se.Nodes where nodeFilter(hn, n.Value.SuperElement, n.Value) && n.Value.Meshes.Count == 1 && !n.Value.Meshes[0].IsEmpty select se.Points[n.Value.GetPointIndexes()[0]];

        var itemPoints = pointSet.Select(p => (Point3D)p * transform);

        var labelItems = itemPoints.Select(
            p => new BillboardTextItem(
                p,
                p.ToString(CultureInfo.InvariantCulture)));

        // The transform is already applied above, so the identity matrix is passed to avoid
        // applying it twice.
        AddTextItems(labelItems.ToList(), Matrix3D.Identity, style.LabelStyle);
    }

    private void AddNodes(SuperElement se, Matrix3D transform)
    {
        if (!ShowNodes || ShowOnlyNodesConnectedToBeams)
        {
            return;
        }

        AddNodesWithNoBeams(se, transform, GetSelectionHandler<BeamSelectionHandler>());
    }

    /// <summary>
    /// Keeps the nodes that have at least one mesh with no point used by a beam. Each node's matrix
    /// is the left-to-right product of its path transforms, multiplied by transform. The resulting
    /// models are registered with the beam handler, not added to the child lists.
    /// </summary>
    private static void AddNodesWithNoBeams(SuperElement se, Matrix3D transform, BeamSelectionHandler selectionHandler)
    {
        var beamNodeIndices = se.StructureModel.GetBeamsUsingPoints().Keys.ToList();
        var nodeLabels = se.Nodes.Select((x) => new Node(x.Value.SuperElement, x.Key, x.Value.Meshes));
        var nodesWithNoBeams = nodeLabels.Where(x => x.Meshes.Any(m => m.IndexedPoints.All(i => !beamNodeIndices.Contains(i))));

        var result = new List<Model>();
        foreach (var nodes in nodesWithNoBeams)
        {
            // Aggregate throws on an empty Path, and Value throws if any path entry has no
            // transform.
            var point = nodes.Path.Select(p => p.Transform.Value).Aggregate(Multiply) * transform;
            result.Add(new NodeModel(point) { SelectionHandler = selectionHandler });
        }

        selectionHandler.AddRootModels(result);

        static Matrix3D Multiply(Matrix3D c, Matrix3D c1)
        {
            return c * c1;
        }
    }

    /// <summary>
    /// Elements with no contours get no border. For the rest, each contour's indices are mapped to
    /// transformed first-mesh points, and empty contours are dropped. The panel, its face and the
    /// face's border are all added as separate children.
    /// </summary>
    private void AddPanels<T>(SuperElementHierarchyNode hn, SuperElement se, Matrix3D transform, PanelStyle style) where T : Element
    {
        var elementFilter = ElementFilter ?? ((_, _, _) => true);

        var selectionHandlers = GetSelectionHandler<DefaultSelectionHandler>();

        var panels =
            from e in se.GetElements<T>()
            where elementFilter(hn, se, e)
            let faces = e.Contours.Count == 0 ? null : e.Contours.Select(c => c.Indexes.Select(i => e.Meshes[0].Points[i] * transform).ToList()).Where(l => l.Count != 0)
            let border = faces == null ? null : new BorderModel(faces, selectionHandlers)
            {
                Style = style.BorderStyle
            }
            select new PanelModel(e.Meshes, border)
            {
                SelectionHandler = selectionHandlers
            };

        foreach (var panel in panels)
        {
            _children.Add(panel);
            _children.Add(panel.Face);
            _children.Add(panel.Face.Border);
        }
    }

    /// <summary>
    /// When the super element's analysis model is an EmptyModel and it has a source, the source's
    /// point masses are added first with the same transform, followed by this element's own.
    /// </summary>
    private void AddPointMasses(SuperElement se, Matrix3D transform, PointMassStyle style)
    {
        if (se.AnalysisModel is EmptyModel && se.SourceSuperElement != null)
        {
            AddPointMasses(se.SourceSuperElement, transform, style);
        }

        var elementFilter = ElementFilter ?? ((_, _, _) => true);

        // Each point mass becomes a cylinder based on its first contour point, toward the first
        // two contour points, with a value of 0.0.
        var parts = from e in se.GetElements<PointMass>()
                    where elementFilter(null, se, e)
                    let points = (from i in e.Contours[0].Indexes select e.Meshes[0].Points[i] * transform).ToList()
                    select new CylinderModel(new ConstantPointCollection(points[0], points[0]), new ConstantPointCollection(points.Take(2)), new ConstantDoubleCollection(new List<double>(1) { 0.0 }));

        _pointMassMaterialGroup.AddRange(parts);
    }

    /// <summary>
    /// When ShowSets is on, adds a SetModel for each group with category "ReferenceElementGroup" or
    /// "SuperElementGroup" whose index matches an entry in the element model's super elements. The
    /// hierarchy node join adds one set per hierarchy node of that super element. It then recurses
    /// into each instance with the instance's transform.
    /// </summary>
    private void AddSuperElement(SuperElementHierarchyNode hn, SuperElement se, Matrix3D transform)
    {
        if (ShowSets)
        {
            foreach (var set in from r in se.Groups
                                from g in r.Value
                                from se1 in se.ElementModel.SuperElements
                                where g.SuperElementIndex == se1.Key
                                let superElement = se1.Value
                                from hierarchyNode in superElement.HierarchyNodes
                                select ((SuperElement)superElement, g)
                                into tuple
                                let superElement = tuple.Item1
                                let elementGroup = tuple.g
                                where elementGroup.Category == "ReferenceElementGroup" || elementGroup.Category == "SuperElementGroup"
                                select new SetModel(superElement, superElement.ElementModel.Groups[0], elementGroup))
            {
                _children.Add(set);
            }
        }

        foreach (var instance in se.Instances)
        {
            // First throws if no hierarchy node refers to this instance.
            var node = se.HierarchyNodes.First(n => n.Instance == instance);

            // Stops recursion when the instance's node points back at the source super element,
            // which keeps this walk from revisiting the source.
            if (se.SourceSuperElement ==
                node.SuperElement) // se is the "original"/source, and we should therefore not recurse any further if se is part of its own hierarchy
            {
                continue;
            }

            AddSuperElement(node, (SuperElement)node.SuperElement, instance.Transform.Value);
        }
    }

    /// <summary>
    /// With no hierarchy node, every element of type T is returned. Otherwise it collects the node
    /// beams that pass BeamsForNodesFilter and finds the instance children (of this node's
    /// instance, or its parent's when null) whose model is one of those beams. It returns their
    /// children whose model type is exactly T, so subclasses are excluded.
    /// </summary>
    private IEnumerable<T> GetElementsOfType<T>(SuperElementHierarchyNode hn, SuperElement se) where T : Element
    {
        if (hn == null)
        {
            foreach (var element in se.GetElements<T>())
            {
                yield return element;
            }

            yield break;
        }

        var beamsForNodesFilter = BeamsForNodesFilter ?? ((_, _, _) => true);

        var beams = (from n in se.Nodes
                     from b in n.Value.GetElements<Beam>()
                     where beamsForNodesFilter(hn, se, b)
                     select b).ToArray();

        var beamInstances =
            (hn.Instance == null ? hn.Parent.Instance.Children : hn.Instance.Children).Where(n =>
                beams.Contains(n.Model));

        foreach (var instance in beamInstances)
        {
            var contours =
                (from c in instance.Children
                 where c.Model.GetType() == typeof(T)
                 select c)
                .ToArray();

            foreach (var contour in contours)
            {
                yield return (T)contour.Model;
            }
        }
    }

    /// <summary>
    /// Matches each candidate point against every point that beams use, one coordinate at a time,
    /// after rounding the difference to three decimals. The 0.00001 bound means the rounded
    /// difference must be zero: 0.0004 rounds to 0.000 and matches, while 0.0006 rounds to 0.001
    /// and does not. The result is deferred and distinct.
    /// </summary>
    private IEnumerable<Beam> GetBeamsUsingBeamsForNodesFilter(SuperElementHierarchyNode hn, SuperElement se)
    {
        var labelBeamOption = BeamsForNodesFilter ?? ((_, _, _) => true);

        var spatialPoints = hn.IsBeamHierarchyNode ? se.Points.Where((_, i) => se.StructureModel.GetBeamsUsingPoints().ContainsKey(i)) : se.Points;

        var beamsForNodes =
            (from sp in spatialPoints
             from pr in se.StructureModel.GetBeamsUsingPoints()
             where Math.Abs(Math.Round(sp[0] - se.Points[pr.Key][0], 3)) < 0.00001 &&
                   Math.Abs(Math.Round(sp[1] - se.Points[pr.Key][1], 3)) < 0.00001 &&
                   Math.Abs(Math.Round(sp[2] - se.Points[pr.Key][2], 3)) < 0.00001
             from l in pr.Value
             where l is Beam && labelBeamOption(hn, se, (Beam)l)
             select (Beam)l).Distinct();

        return beamsForNodes;
    }
}
