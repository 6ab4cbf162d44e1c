using System;
using System.Collections.Generic;
using System.Globalization;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using Color = OBBEBEX.One.Graphics.Color;
using GALDALOR.Sesam.Commons.ConceptCore;
using OBBEBEX.One.Graphics.GestureManager;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Measurement;

/// <summary>
/// Click three points to define an angle at the second point.
/// State machine: Idle → PickingVertex → PickingRayB → finalize.
/// </summary>
public class AngleMeasurementGestureRecognizer : GestureRecognizer
{
    private const int ArcSegments = 32;

    /// <summary>Squared length threshold below which vectors are considered degenerate.</summary>
    private const double DegenerateVectorThreshold = 1e-12;

    /// <summary>Minimum distance between a chosen point and an existing point/vertex.</summary>
    private const double CoincidentPointThreshold = 1e-9;

    private readonly MeasurementManager measurementManager;

    // Interaction state
    private IGraphicsFactory? factory;
    private Point3D pointA;
    private Point3D vertex;

    // Preview geometry
    private AnnotationLineModel? previewLine;
    private AnnotationPointModel? previewPointA;
    private AnnotationPointModel? previewVertex;
    private BillboardTextModel? previewLabel;
    private CompositeModel? previewContainer;

    private Concept? conceptFromA;
    private Concept? conceptFromVertex;
    private Concept? conceptFromB;

    /// <summary>
    /// Initializes a new instance of the <see cref="AngleMeasurementGestureRecognizer"/> class.
    /// </summary>
    /// <param name="measurementManager">The manager that holds completed measurements.</param>
    public AngleMeasurementGestureRecognizer(MeasurementManager measurementManager)
    {
        this.measurementManager = measurementManager;
        Precision = 1;
        Unit = "deg";
        AnnotationColorProvider = () => Colors.White;
    }

    /// <summary>
    /// Raised when an angle measurement is completed.
    /// </summary>
    public event Action<AngleMeasurementRenderable>? AngleMeasurementCompleted;

    /// <summary>
    /// Raised when the current operation is cancelled (Escape key).
    /// </summary>
    public event Action? AngleMeasurementCancelled;

    /// <summary>
    /// Gets or sets the number of decimal places shown on the label.
    /// </summary>
    public int Precision { get; set; }

    /// <summary>
    /// Gets or sets the unit displayed on the label (e.g. "deg").
    /// </summary>
    public string Unit { get; set; }

    /// <summary>
    /// Gets or sets a value that provides the annotation color. Defaults to white.
    /// </summary>
    public Func<Color> AnnotationColorProvider { get; set; }

    /// <summary>
    /// Gets or sets a callback that resolves a <see cref="Concept"/> for a given <see cref="Model"/>.
    /// </summary>
    public Func<Model, Concept?>? ConceptResolver { get; set; }

    /// <summary>
    /// Gets the current state machine state.
    /// </summary>
    public AngleMeasurementState State { get; private set; }

    /// <summary>
    /// Cancels the current interaction and removes any preview geometry.
    /// </summary>
    public void Cancel(IVisualizationView view)
    {
        ClearPreview(view);
        State = AngleMeasurementState.Idle;
        this.conceptFromA = null;
        this.conceptFromVertex = null;
        this.conceptFromB = null;
        HitTestVertexSnapper.LastHighlightedPosition = Point3D.Undefined;
        AngleMeasurementCancelled?.Invoke();
        view.Invalidate();
    }

    /// <inheritdoc/>
    public override bool Handle(IVisualizationView sender, InputEventArgs args)
    {
        // Cache factory from the view for creating shared geometries.
        factory ??= sender.Factory;

        switch (args)
        {
            case KeyDownArgs { Key: GestureKey.Escape } when State != AngleMeasurementState.Idle:
                Cancel(sender);
                args.Handled = true;
                return true;

            case MouseDownArgs { Button: MouseButton.Left } down:
                {
                    bool handled = HandleLeftClick(sender, down.Position, down.ModifierKeys);
                    // Once a measurement has started, every left click is consumed, even a
                    // rejected one, so other gestures cannot act mid-measurement.
                    if (handled || State != AngleMeasurementState.Idle)
                    {
                        args.Handled = true;
                    }

                    return handled;
                }

            case MouseMoveArgs move:
                {
                    bool handled = HandleMouseMove(sender, move.Position, move.ModifierKeys);
                    // Moves are only marked handled in Ctrl mode, so without Ctrl other
                    // recognizers still receive them.
                    if (State != AngleMeasurementState.Idle && move.ModifierKeys.HasFlag(ModifierKeys.Control))
                    {
                        args.Handled = true;
                    }

                    return handled;
                }

            // The mouse-up that goes with a consumed click is swallowed too, so the press and
            // release pair stays with this recognizer.
            case MouseUpArgs { Button: MouseButton.Left }:
                if (State != AngleMeasurementState.Idle)
                {
                    args.Handled = true;
                    return true;
                }

                break;
        }

        return false;
    }

    private bool HandleLeftClick(IVisualizationView view, Point screenPosition, ModifierKeys modifierKeys)
    {
        return State switch
        {
            AngleMeasurementState.Idle => PickPointA(view, screenPosition, modifierKeys),
            AngleMeasurementState.PickingVertex => PickVertex(view, screenPosition, modifierKeys),
            AngleMeasurementState.PickingRayB => PickPointBAndFinalize(view, screenPosition, modifierKeys),
            _ => false,
        };
    }

    private bool HandleMouseMove(IVisualizationView view, Point screenPosition, ModifierKeys modifierKeys)
    {
        return State switch
        {
            AngleMeasurementState.PickingVertex => HandleMouseMovePickingVertex(view, screenPosition, modifierKeys),
            AngleMeasurementState.PickingRayB => HandleMouseMovePickingRayB(view, screenPosition, modifierKeys),
            _ => false,
        };
    }

    // ─── Step 1: Pick Point A ───────────────────────────────────────────

    private bool PickPointA(IVisualizationView view, Point screenPosition, ModifierKeys modifierKeys = ModifierKeys.None)
    {
        var hit = FirstNonMeasurementHit(view, screenPosition, modifierKeys);

        if (hit == null)
        {
            return false;
        }

        // Ctrl = raw position (ignore existing vertices)
        if (!modifierKeys.HasFlag(ModifierKeys.Control))
        {
            // Snap first click to nearest vertex
            var snappedPointA = HitTestVertexSnapper.SnapToNearestVertex(hit);
            // The snapper reports no vertex as NaN, and the click then falls back to the raw hit
            // position.
            pointA = double.IsNaN(snappedPointA.X) ? hit.Position : snappedPointA;
        }
        else
        {
            pointA = hit.Position;
        }

        this.conceptFromA = this.ConceptResolver?.Invoke(hit.Model);
        State = AngleMeasurementState.PickingVertex;
        // Clears the highlight left from earlier moves so a stale position is not reused by the
        // vertex pick.
        HitTestVertexSnapper.LastHighlightedPosition = Point3D.Undefined;

        // Create preview container in model tree
        EnsurePreviewContainer(view);

        // Show point A indicator
        previewPointA = CreatePreviewPoint(pointA);
        previewContainer?.Add(previewPointA);

        // Show preview line from A to A (degenerate, updated on mouse move)
        var lineBuilder = new LineGeometryBuilder();
        // A zero-length line from A to A; mouse moves stretch it to follow the cursor.
        lineBuilder.AddPolyline(pointA, pointA);
        previewLine = new AnnotationLineModel(factory!)
        {
            Color = Colors.Cyan,
            Thickness = 2.0,
            Geometry = lineBuilder.ToLineGeometry(factory!),
        };
        previewContainer?.Add(previewLine);

        RemoveAndRecreateLabel("Pick vertex", pointA);
        view.Invalidate();
        return true;
    }

    // ─── Step 2: Pick Vertex ────────────────────────────────────────────

    private bool PickVertex(IVisualizationView view, Point screenPosition, ModifierKeys modifierKeys = ModifierKeys.None)
    {
        var hit = FirstNonMeasurementHit(view, screenPosition, modifierKeys);

        if (hit == null)
        {
            if (modifierKeys.HasFlag(ModifierKeys.Control))
            {
                return false; // Ctrl, no hit → reject
            }

            var highlighted = HitTestVertexSnapper.LastHighlightedPosition;
            // With no hit, the last highlighted snap position is used; it is rejected when
            // undefined (NaN) or when it coincides with point A, which would give a zero-length
            // ray.
            if (double.IsNaN(highlighted.X) || (pointA.DistanceTo(highlighted) <= CoincidentPointThreshold))
            {
                return false;
            }

            vertex = highlighted;
        }
        else if (!modifierKeys.HasFlag(ModifierKeys.Control))
        {
            var snapped = HitTestVertexSnapper.SnapToNearestVertex(hit);
            // Without Ctrl a hit that does not snap to a vertex is rejected, so the vertex must be
            // an existing model vertex; Ctrl accepts the raw hit position.
            if (!double.IsNaN(snapped.X) && (pointA.DistanceTo(snapped) > CoincidentPointThreshold))
            {
                vertex = snapped;
            }
            else
            {
                return false;
            }
        }
        else
        {
            vertex = hit.Position;
        }

        // The concept is only resolved from a real hit; a pick taken from the highlighted position
        // leaves the concept unset.
        if (hit != null)
        {
            this.conceptFromVertex = ConceptResolver?.Invoke(hit.Model);
        }

        State = AngleMeasurementState.PickingRayB;

        // Show vertex indicator (yellow dot)
        previewVertex = CreatePreviewPoint(vertex);
        previewContainer!.Add(previewVertex);

        // Update preview line: vertex → pointA (updated on mouse move)
        var lineBuilder = new LineGeometryBuilder();
        lineBuilder.AddPolyline(vertex, pointA);
        previewLine!.Geometry = lineBuilder.ToLineGeometry(factory!);

        RemoveAndRecreateLabel("Pick second point", vertex);
        view.Invalidate();
        return true;
    }

    // ─── Step 3: Pick Point B ─────────────────────────────────────────

    private bool PickPointBAndFinalize(IVisualizationView view, Point screenPosition, ModifierKeys modifierKeys = ModifierKeys.None)
    {
        var hit = FirstNonMeasurementHit(view, screenPosition, modifierKeys);
        Point3D vertexB;

        if (hit == null)
        {
            if (modifierKeys.HasFlag(ModifierKeys.Control))
            {
                return false; // Ctrl, no hit → reject
            }

            var highlighted = HitTestVertexSnapper.LastHighlightedPosition;
            // Same rule as the vertex pick, but the second point must not coincide with the
            // vertex.
            if (double.IsNaN(highlighted.X) || (vertex.DistanceTo(highlighted) <= CoincidentPointThreshold))
            {
                return false;
            }

            vertexB = highlighted;
        }
        else if (!modifierKeys.HasFlag(ModifierKeys.Control))
        {
            var snapped = HitTestVertexSnapper.SnapToNearestVertex(hit);
            if (!double.IsNaN(snapped.X) && (vertex.DistanceTo(snapped) > CoincidentPointThreshold))
            {
                vertexB = snapped;
            }
            else
            {
                return false;
            }
        }
        else
        {
            vertexB = hit.Position;
        }

        if (hit != null)
        {
            this.conceptFromB = ConceptResolver?.Invoke(hit.Model);
        }

        var lenA = (pointA - vertex).Length;
        var lenB = (vertexB - vertex).Length;
        var radius = ComputeArcRadius(lenA, lenB);

        // Clear preview
        ClearPreview(view);
        HitTestVertexSnapper.LastHighlightedPosition = Point3D.Undefined;

        // Collect distinct concepts from the three picks.
        var measurementConcepts = CollectDistinctConcepts(conceptFromA, conceptFromVertex, conceptFromB);

        // Create and register the completed angle measurement
        var renderable = new AngleMeasurementRenderable(
            factory!,
            vertex,
            pointA,
            vertexB,
            radius,
            Precision,
            Unit,
            AnnotationColorProvider(),
            measurementConcepts.Count > 0 ? measurementConcepts : null);

        measurementManager.AddAngle(renderable);

        // Reset state
        State = AngleMeasurementState.Idle;
        conceptFromA = null;
        conceptFromVertex = null;
        conceptFromB = null;

        AngleMeasurementCompleted?.Invoke(renderable);
        view.Invalidate();
        return true;
    }

    // ─── Mouse move while picking ──────────────────────────────────────

    private bool HandleMouseMovePickingVertex(IVisualizationView view, Point screenPosition, ModifierKeys modifierKeys)
    {
        var hit = FirstNonMeasurementHit(view, screenPosition, modifierKeys);
        Point3D target;
        if (hit == null)
        {
            if (modifierKeys.HasFlag(ModifierKeys.Control))
            {
                return false; // Ctrl, no hit → ignore moves
            }

            var highlighted = HitTestVertexSnapper.LastHighlightedPosition;
            // Without Ctrl and with no geometry under the cursor, the preview only follows a
            // highlighted snap position.
            if (double.IsNaN(highlighted.X))
            {
                return false;
            }

            target = highlighted;
        }
        else if (!modifierKeys.HasFlag(ModifierKeys.Control))
        {
            var snapped = HitTestVertexSnapper.SnapToNearestVertex(hit);
            target = double.IsNaN(snapped.X) ? hit.Position : snapped;
        }
        else
        {
            target = hit.Position;
        }

        // Update preview line: A → target
        var lineBuilder = new LineGeometryBuilder();
        lineBuilder.AddPolyline(pointA, target);
        previewLine!.Geometry = lineBuilder.ToLineGeometry(factory!);

        // Update prompt label
        RemoveAndRecreateLabel("Pick vertex", target);

        view.Invalidate();
        return true;
    }

    private bool HandleMouseMovePickingRayB(IVisualizationView view, Point screenPosition, ModifierKeys modifierKeys)
    {
        var hit = FirstNonMeasurementHit(view, screenPosition, modifierKeys);
        Point3D target;
        if (hit == null)
        {
            if (modifierKeys.HasFlag(ModifierKeys.Control))
            {
                return false; // Ctrl, no hit → ignore moves
            }

            var highlighted = HitTestVertexSnapper.LastHighlightedPosition;
            if (double.IsNaN(highlighted.X))
            {
                return false;
            }

            target = highlighted;
        }
        else if (!modifierKeys.HasFlag(ModifierKeys.Control))
        {
            var snapped = HitTestVertexSnapper.SnapToNearestVertex(hit);
            target = double.IsNaN(snapped.X) ? hit.Position : snapped;
        }
        else
        {
            target = hit.Position;
        }

        var dirA = pointA - vertex;
        var dirB = target - vertex;

        // Update preview line: vertex → A, vertex → target
        var lineBuilder = new LineGeometryBuilder();
        lineBuilder.AddPolyline(vertex, pointA);
        lineBuilder.AddPolyline(vertex, target);

        // Preview arc
        var currentAngle = 0.0;
        if (dirA.Length > DegenerateVectorThreshold && dirB.Length > DegenerateVectorThreshold)
        {
            currentAngle = Vector3D.AngleBetween(dirA, dirB);
            var angleRad = currentAngle * Math.PI / 180.0;
            // Arcs are skipped below about 1e-6 rad, where the sweep would collapse onto one ray.
            if ((angleRad > 1e-6) && (dirA.Length > DegenerateVectorThreshold) && (dirB.Length > DegenerateVectorThreshold))
            {
                var previewRadius = ComputeArcRadius(dirA.Length, dirB.Length);
                var arcPoints = ComputeArcPoints(vertex, dirA.Normalized(), dirB.Normalized(), angleRad, previewRadius);
                lineBuilder.AddPolyline(arcPoints);
            }
        }

        previewLine!.Geometry = lineBuilder.ToLineGeometry(factory!);

        var angleText = FormatAngle(currentAngle, Precision, Unit);

        // Position label on the bisector, just outside the arc
        Point3D labelPos = vertex;
        if ((dirA.Length > DegenerateVectorThreshold) && (dirB.Length > DegenerateVectorThreshold))
        {
            // The sum of two unit vectors points along the bisector; it is near zero only when the
            // rays are opposite (180°), and the label then stays at the vertex.
            var bisector = dirA.Normalized() + dirB.Normalized();
            var labelRadius = ComputeArcRadius(dirA.Length, dirB.Length);
            if (bisector.Length > DegenerateVectorThreshold)
            {
                // Puts the label 15% beyond the arc radius, e.g. radius 2 gives a distance of 2.3
                // from the vertex.
                labelPos = vertex + bisector.Normalized() * (labelRadius + (labelRadius * 0.15));
            }
        }

        RemoveAndRecreateLabel(angleText, labelPos);
        view.Invalidate();
        return true;
    }

    // ─── Preview helpers ───────────────────────────────────────────────

    private void RemoveAndRecreateLabel(string text, Point3D position)
    {
        if (previewLabel != null)
        {
            // The label is rebuilt on each call rather than edited; the old one is removed first
            // so only one label stays in the container.
            previewContainer!.Remove(previewLabel);
        }

        previewLabel = new BillboardTextModel(factory!)
        {
            Foreground = AnnotationColorProvider(),
            Background = new Color(0, 0, 0, 160),
            BorderColor = Colors.Cyan,
            Padding = 4.0,
            Size = 14.0,
            Items = [new BillboardTextItem(text, position)]
        };
        previewContainer!.Add(previewLabel);
    }

    private AnnotationPointModel CreatePreviewPoint(Point3D position)
    {
        var pointBuilder = new PointGeometryBuilder();
        pointBuilder.Add(position);
        return new AnnotationPointModel(factory!)
        {
            Color = Colors.Yellow,
            Size = 8.0,
            Geometry = pointBuilder.ToPointGeometry(factory!),
        };
    }

    private void EnsurePreviewContainer(IVisualizationView view)
    {
        if (previewContainer != null)
        {
            return;
        }

        previewContainer = new CompositeModel(factory!);
        // The preview is only shown when the view root is a CompositeModel; otherwise the
        // container is built but never attached.
        if (view.Model is CompositeModel root)
        {
            root.Add(previewContainer);
        }
    }

    private void ClearPreview(IVisualizationView view)
    {
        if (previewContainer != null)
        {
            // The container's children are detached before it leaves the root, and every preview
            // reference is dropped so the next measurement starts fresh.
            previewContainer.Clear();
            if (view.Model is CompositeModel root)
            {
                root.Remove(previewContainer);
            }

            previewContainer = null;
        }

        previewLine = null;
        previewVertex = null;
        previewPointA = null;
        previewLabel = null;
    }

    // ─── Hit-testing helper ────────────────────────────────────────────

    private PointHitTestResult? FirstNonMeasurementHit(IVisualizationView view, Point screenPosition, ModifierKeys modifierKeys = ModifierKeys.None)
    {
        var ignoreSelectionHighlight = modifierKeys.HasFlag(ModifierKeys.Control);
        PointHitTestResult? fallback = null;

        // Preview and completed measurements are skipped so that picks land on model geometry
        // behind them.
        foreach (var hit in view.HitTest(screenPosition))
        {
            if (IsOwnPreviewOrMeasurement(hit.Model))
            {
                continue;
            }

            if (ignoreSelectionHighlight && IsSelectionHighlightMarker(hit.Model))
            {
                // Remember first highlight marker as a fallback in case no model geometry is hit.
                fallback ??= hit;
                continue;
            }

            return hit;
        }

        return fallback;
    }

    /// <summary>
    /// Returns true when a hit should be ignored even in Control mode because it represents
    /// selection-highlight artifacts (e.g. the Corbel hidden marker spheres/cuboids).
    /// </summary>
    private static bool IsSelectionHighlightMarker(Model model)
    {
        // Only children that sit directly under an ISelectionHost count as markers; deeper
        // descendants are not checked.
        var modelParent = model.Parent;
        // Only ignore hits that belong to a selection host's highlight group.
        if (modelParent is not ISelectionHost)
        {
            return false;
        }

        // Treat primitive highlight markers (e.g. spheres/cuboids from Corbel endpoints)
        // and synthesized BeamGeometry hit meshes as selection highlight artifacts.
        var isPrimitiveMarker = model is CuboidModel ||
                                model is SphereModel;
        if (isPrimitiveMarker)
        {
            return true;
        }

        // Synthesized hit meshes (like BeamGeometry.CreateBeamHitMesh) emit a MeshGeometryModel
        // without a Tag (no shape Instance). Treat those as highlight artifacts in Ctrl mode
        // so that control-mode snapping does not fall back to beam hits near existing markers.
        if (model is MeshGeometryModel && model.Tag == null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks whether the model is our own preview geometry or a completed measurement.
    /// </summary>
    /// <param name="model">The model to check.</param>
    /// <returns>True when the model belongs to our preview/measurement containers.</returns>
    private bool IsOwnPreviewOrMeasurement(Model model)
    {
        // Walk up the parent chain looking for our known containers.
        Model? current = model;
        // Walks up to the root, so any descendant of the preview container or of a completed angle
        // counts as its own.
        while (current != null)
        {
            if (ReferenceEquals(current, previewContainer))
            {
                return true;
            }

            if (current is AngleMeasurementRenderable)
            {
                return true;
            }

            current = current.Parent;
        }

        return false;
    }

    // ─── Static utility ────────────────────────────────────────────────

    private static double ComputeArcRadius(double lenA, double lenB)
    {
        // Radius is 30% of the shorter ray but at least 5% of the longer one, e.g. rays of 10 and
        // 100 give max(3, 5) = 5.
        return Math.Max(Math.Min(lenA, lenB) * 0.3, Math.Max(lenA, lenB) * 0.05);
    }

    private static Point3D[] ComputeArcPoints(Point3D center, Vector3D dirA, Vector3D dirB, double angleRad, double radius)
    {
        var uDir = dirA;
        // Gram-Schmidt step removes the dirB component along dirA, so uDir and vDir span the angle
        // plane and cos/sin sweep from dirA towards dirB.
        var vDir = dirB - (Vector3D.DotProduct(dirB, uDir) * uDir);
        // Zero when dirB is parallel to dirA, and then no plane is defined, so a single point on
        // ray A is returned instead of an arc.
        if (vDir.Length < DegenerateVectorThreshold)
        {
            return [center + (radius * uDir)];
        }

        vDir = vDir.Normalized();

        // ArcSegments + 1 points so that both ends, at t = 0 and t = 1, lie exactly on the two
        // rays.
        var points = new Point3D[ArcSegments + 1];
        for (var i = 0; i <= ArcSegments; i++)
        {
            var t = i / (double)ArcSegments;
            var angle = t * angleRad;
            var direction = (Math.Cos(angle) * uDir) + (Math.Sin(angle) * vDir);
            points[i] = center + (radius * direction);
        }

        return points;
    }

    private static string FormatAngle(double angleDegrees, int precision, string unit)
    {
        // Precision becomes the "F" format digit count, e.g. 1 shows 45.0; the current culture
        // picks the decimal separator.
        string numeric = ConvertAngleToDisplayUnit(angleDegrees, unit).ToString(
            "F" + precision,
            CultureInfo.CurrentCulture);
        return numeric + " " + unit;
    }

    private static double ConvertAngleToDisplayUnit(double angleDegrees, string unit)
    {
        // A null or empty unit shows the value in degrees.
        if (string.IsNullOrEmpty(unit))
        {
            return angleDegrees;
        }

        try
        {
            // An unparseable unit string falls back to degrees rather than throwing from the label
            // update.
            var displayUnit = QuantityTypes.Angle.Parse(unit, CultureInfo.InvariantCulture);
            var angle = angleDegrees * QuantityTypes.Angle.Degree;
            return angle.ConvertTo(displayUnit);
        }
        catch
        {
            return angleDegrees;
        }
    }

    private static List<Concept> CollectDistinctConcepts(params Concept?[] candidates)
    {
        var concepts = new List<Concept>();
        foreach (var candidate in candidates)
        {
            if (candidate is not null && !concepts.Contains(candidate))
            {
                concepts.Add(candidate);
            }
        }

        return concepts;
    }
}
