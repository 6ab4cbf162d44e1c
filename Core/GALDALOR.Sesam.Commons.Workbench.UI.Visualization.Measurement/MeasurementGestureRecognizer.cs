using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;

using OBBEBEX.One.Graphics;
using Color = OBBEBEX.One.Graphics.Color;
using OBBEBEX.One.Graphics.GestureManager;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Measurement
{
    /// <summary>
    /// Gesture recognizer that captures two 3D points via left-click and shows a distance annotation.
    /// Alt bypasses vertex snapping.
    /// </summary>
    public class MeasurementGestureRecognizer : GestureRecognizer
    {
        /// <summary>
        /// Receives every finished measurement through Add, so it is assumed non-null when a click
        /// finalizes.
        /// </summary>
        private readonly MeasurementManager measurementManager;

        /// <summary>
        /// Points closer than this are treated as the same point, so B cannot snap onto A and no
        /// zero-length bar is drawn.
        /// </summary>
        private const double CoincidentPointThreshold = 1e-9;

        /// <summary>
        /// Taken from the first view that sends an event and kept after that, so the preview models
        /// and measurements are all built with that factory.
        /// </summary>
        private IGraphicsFactory factory;

        // Pick state
        private Point3D pointA;
        private Point3D pointB;

        // Concepts owning the picked models
        private Concept conceptFromA;
        private Concept conceptFromB;

        // Concept resolution: look up the Concept that owns each picked model
        public Func<Model, Concept> ConceptResolver { get; set; }

        // Preview visuals added during picking (cleared on cancel/finish)
        private AnnotationLineModel previewLine;
        private AnnotationPointModel previewPointA;
        private AnnotationPointModel previewPointB;
        private BillboardTextModel previewLabel;
        /// <summary>
        /// Created on pick A and removed from the root model on cancel or finish, so preview
        /// geometry never outlives one measurement.
        /// </summary>
        private CompositeModel previewContainer;

        // Tracks the last annotation offset so the label stays in place when mouse isn't over geometry
        private Vector3D lastAnnotationOffset;

        // Suppresses the left-button release that follows finalization of a measurement.
        private bool justFinalized;

        // Display settings
        public int Precision { get; set; } = 3;
        public string Unit { get; set; } = "m";
        public Func<Color> AnnotationColorProvider { get; set; } = () => Colors.White;
        
        public event Action<MeasurementRenderable> MeasurementCompleted;
        public event Action MeasurementCancelled;

        public MeasurementGestureRecognizer(MeasurementManager measurementManager)
        {
            this.measurementManager = measurementManager;
        }

        /// <summary>
        /// Current state of the measurement interaction.
        /// </summary>
        public MeasurementState State { get; private set; } = MeasurementState.Idle;

        // ── External cancel ─────────────────────────────────────────

        /// <summary>
        /// Cancels any in-progress measurement. Clears preview visuals and resets to Idle.
        /// </summary>
        public void Cancel(IVisualizationView view)
        {
            ClearPreview(view);
            State = MeasurementState.Idle;
            this.conceptFromA = null;
            this.conceptFromB = null;
            HitTestVertexSnapper.LastHighlightedPosition = Point3D.Undefined;
            MeasurementCancelled?.Invoke();
            view.Invalidate();
        }

        // ── Gesture handling ────────────────────────────────────────

        /// <inheritdoc />
        public override bool Handle(IVisualizationView sender, InputEventArgs args)
        {
            // Must be set before any handler runs, because the preview models and the measurement
            // are built with this factory.
            factory ??= sender.Factory;
            switch (args)
            {
                // Escape cancels the current measurement
                case KeyDownArgs keyDown when keyDown.Key == GestureKey.Escape
                                               && State != MeasurementState.Idle:
                    Cancel(sender);
                    args.Handled = true;
                    return true;

                // Other keys, and Escape while Idle, are left unhandled so other recognizers can
                // use them.
                case KeyDownArgs:
                    return false;

                // Left-click: in Idle → pick point A; in PickingB → pick point B; in PlacingAnnotation → finalize.
                case MouseDownArgs mouseDown when mouseDown.Button == MouseButton.Left:
                {
                    bool handled = HandleLeftClick(sender, mouseDown.Position, mouseDown.ModifierKeys);
                    // In Idle a miss is not consumed, so normal selection and dragging still work
                    // when no measurement is active.
                    if (handled || State != MeasurementState.Idle)
                    {
                        // Always consume left-click while a measurement is in progress — even if
                        // it doesn't land on a valid target — so clicking empty space or on cutting
                        // planes can't leak through and start a drag.
                        args.Handled = true;
                    }
                    // Returns the click result rather than true, so a rejected pick is reported as
                    // unhandled even though the event was consumed.
                    return handled;
                }

                // Mouse move: preview line to cursor while picking B; preview annotation while placing.
                case MouseMoveArgs mouseMove:
                {
                    bool handled = HandleMouseMove(sender, mouseMove.Position, mouseMove.ModifierKeys);
                    // Alt+drag during measurement → consume so ShiftVisualizationRecognizer can't
                    // pick it up as a pan. Plain drags still flow through (orbit works normally).
                    if (State != MeasurementState.Idle
                        && mouseMove.ModifierKeys.HasFlag(ModifierKeys.Alt))
                    {
                        args.Handled = true;
                    }
                    return handled;
                }

                // Left-button-up: suppress while a measurement is in progress, and suppress the
                // release right after finalization so it doesn't reselect the measurement.
                case MouseUpArgs mouseUp when mouseUp.Button == MouseButton.Left && State != MeasurementState.Idle:
                    args.Handled = true;
                    return true;

                // This case is reached only in Idle, so it swallows only the one release that
                // follows the finalizing click, then clears the flag.
                case MouseUpArgs mouseUp when mouseUp.Button == MouseButton.Left && justFinalized:
                    justFinalized = false;
                    args.Handled = true;
                    return true;

                default:
                    return false;
            }
        }

        // ── Click / move dispatch ───────────────────────────────────

        private bool HandleLeftClick(IVisualizationView view, Point screenPosition, ModifierKeys modifierKeys)
        {
            switch (State)
            {
                case MeasurementState.Idle:
                    return PickPointA(view, screenPosition, modifierKeys);

                case MeasurementState.PickingB:
                    return PickPointB(view, screenPosition, modifierKeys);

                case MeasurementState.PlacingAnnotation:
                    // Click places the annotation and finalizes the measurement.
                    return FinalizeAnnotation(view, screenPosition);

                default:
                    return false;
            }
        }

        private bool HandleMouseMove(IVisualizationView view, Point screenPosition, ModifierKeys modifierKeys)
        {
            switch (State)
            {
                case MeasurementState.PickingB:
                    return HandleMouseMovePickingB(view, screenPosition, modifierKeys);

                case MeasurementState.PlacingAnnotation:
                    return HandleMouseMovePlacing(view, screenPosition);

                default:
                    return false;
            }
        }

        // ── State handlers ──────────────────────────────────────────

        private bool PickPointA(IVisualizationView view, Point screenPosition, ModifierKeys modifierKeys)
        {
            var hit = FirstNonMeasurementHit(view, screenPosition, modifierKeys);
            if (hit == null) return false;

            // Unless Alt is held, snap to the nearest geometry vertex
            if (!modifierKeys.HasFlag(ModifierKeys.Alt))
            {
                var vertex = HitTestVertexSnapper.SnapToNearestVertex(hit);
                // When the snapper finds no vertex it returns a point with NaN coordinates; the
                // raw hit position is then used instead.
                pointA = double.IsNaN(vertex.X) ? hit.Position : vertex;
            }
            else
            {
                pointA = hit.Position;
            }

            // Resolve Concept from the picked model so it can be included in TreeView selection
            conceptFromA = ConceptResolver?.Invoke(hit.Model);

            State = MeasurementState.PickingB;
            // Clears any vertex highlight left over from before pick A, so that a stale position
            // cannot be taken as point B.
            HitTestVertexSnapper.LastHighlightedPosition = Point3D.Undefined;

            EnsurePreviewContainer(view);
            previewPointA = CreatePreviewPoint(pointA);
            previewContainer.Add(previewPointA);

            // Until point B is known, the preview line is a degenerate polyline from A to A.
            var lineBuilder = new LineGeometryBuilder();
            lineBuilder.AddPolyline(new[] { pointA, pointA });
            previewLine = new AnnotationLineModel(factory) { Color = Colors.Yellow, Thickness = 2.0, Geometry = lineBuilder.ToLineGeometry(factory) };
            previewContainer.Add(previewLine);

            // Point A alone shows zero distance; the value is not converted, since zero is zero in
            // any unit.
            string pointALabel = 0.0.ToString("F" + Precision, CultureInfo.CurrentCulture) + " " + Unit;
            RemoveAndRecreateLabel(pointALabel, pointA);

            view.Invalidate();
            return true;
        }

        private bool PickPointB(IVisualizationView view, Point screenPosition, ModifierKeys modifierKeys)
        {
            var hit = FirstNonMeasurementHit(view, screenPosition, modifierKeys);
            if (hit == null)
            {
                // Nothing hit: unless Alt is held, reuse the last highlighted vertex if it
                // differs from point A.
                if (modifierKeys.HasFlag(ModifierKeys.Alt)) return false;
                var lastVertex = HitTestVertexSnapper.LastHighlightedPosition;
                // The fallback vertex is rejected when it is undefined (NaN) or lies on point A,
                // so the click stays in PickingB.
                if (double.IsNaN(lastVertex.X) || pointA.DistanceTo(lastVertex) <= CoincidentPointThreshold) return false;
                pointB = lastVertex;
            }
            else
            {
            if (!modifierKeys.HasFlag(ModifierKeys.Alt))
            {
                // Snap to nearest vertex on the clicked model
                var vertex = HitTestVertexSnapper.SnapToNearestVertex(hit);
                if (!double.IsNaN(vertex.X) && pointA.DistanceTo(vertex) > CoincidentPointThreshold)
                {
                    pointB = vertex;
                }
                else
                {
                    // No vertex within snap tolerance, or it coincides with point A:
                    // reject the click and stay in PickingB.
                    return false;
                }
            }
            else
            {
                pointB = hit.Position;
            }

            // Resolve Concept from the second picked model
            conceptFromB = ConceptResolver?.Invoke(hit.Model);
            } // end if (hit != null)

            State = MeasurementState.PlacingAnnotation;
            // Resets the offset kept from a previous measurement, so the first miss while placing
            // starts with the bar on the segment.
            this.lastAnnotationOffset = Vector3D.Zero;

            previewPointB = CreatePreviewPoint(pointB);
            previewContainer.Add(previewPointB);

            RebuildAnnotationPreview(view, Vector3D.Zero);

            view.Invalidate();
            return true;
        }

        private bool FinalizeAnnotation(IVisualizationView view, Point screenPosition)
        {
            // The offset must be computed before ClearPreview, because ComputeOffset filters hits
            // against the preview container and that container is about to be removed.
            var offset = ComputeOffset(view, screenPosition);

            ClearPreview(view);
            HitTestVertexSnapper.LastHighlightedPosition = Point3D.Undefined;

            // Snapshot concept list before clearing state
            var measurementConcepts = CollectDistinctConcepts(conceptFromA, conceptFromB);

            // Create the persisted measurement
            var measurement = new MeasurementRenderable(
                factory, pointA, pointB, offset, Precision, Unit,
                AnnotationColorProvider(),
                sourceConcepts: measurementConcepts.Count > 0 ? measurementConcepts : null);
            measurementManager.Add(measurement);

            State = MeasurementState.Idle;
            this.conceptFromA = null;
            this.conceptFromB = null;
            // Set after the state goes back to Idle, so the coming left-button release is
            // swallowed by the justFinalized case.
            this.justFinalized = true;

            MeasurementCompleted?.Invoke(measurement);
            view.Invalidate();
            return true;
        }

        private bool HandleMouseMovePickingB(IVisualizationView view, Point screenPosition, ModifierKeys modifierKeys)
        {
            // Guards against a move that arrives after the preview was cleared but before the
            // state has changed.
            if (previewLine == null) return false;

            var hit = FirstNonMeasurementHit(view, screenPosition, modifierKeys);
            Point3D targetPoint;

            if (hit == null)
            {
                // Nothing hit: unless Alt is held, use the last highlighted vertex as the
                // preview target.
                if (modifierKeys.HasFlag(ModifierKeys.Alt)) return false;
                var lastVertex = HitTestVertexSnapper.LastHighlightedPosition;
                if (double.IsNaN(lastVertex.X)) return false;
                targetPoint = lastVertex;
            }
            else
            {
            if (!modifierKeys.HasFlag(ModifierKeys.Alt))
            {
                var vertex = HitTestVertexSnapper.SnapToNearestVertex(hit);
                if (!double.IsNaN(vertex.X) && pointA.DistanceTo(vertex) > CoincidentPointThreshold)
                {
                    targetPoint = vertex;
                }
                else
                {
                    // While hovering, the raw hit is still shown even when the click would be
                    // rejected, so the line follows the cursor.
                    targetPoint = hit.Position;
                }
            }
            else
            {
                targetPoint = hit.Position;
            }
            } // end if (hit != null)

            var lineBuilder = new LineGeometryBuilder();
            lineBuilder.AddPolyline(new[] { pointA, targetPoint });
            previewLine.Geometry = lineBuilder.ToLineGeometry(factory);

            // Update preview info box at midpoint
            var midPoint = new Point3D(
                (pointA.X + targetPoint.X) / 2, (pointA.Y + targetPoint.Y) / 2, (pointA.Z + targetPoint.Z) / 2);
            // Distances are in model units, which are taken as metres and converted to Unit; for
            // example, 2.5 m with Unit "mm" and Precision 3 gives "2500.000 mm".
            string pointBInfo = FormatDistance(pointA.DistanceTo(targetPoint), Precision, Unit);
            RemoveAndRecreateLabel(pointBInfo, midPoint);

            view.Invalidate();
            return true;
        }

        private bool HandleMouseMovePlacing(IVisualizationView view, Point screenPosition)
        {
            var offset = ComputeOffset(view, screenPosition);
            RebuildAnnotationPreview(view, offset);
            view.Invalidate();
            return true;
        }

        // ── Geometry helpers ────────────────────────────────────────

        private Vector3D ComputeOffset(IVisualizationView view, Point screenPosition)
        {
            // Primary: use cursor hit position directly.
            var hit = FirstNonMeasurementHit(view, screenPosition);
            Point3D target;

            if (hit != null)
            {
                target = hit.Position;
            }
            else if (ProjectOntoReferencePlane(view, screenPosition) is Point3D projected)
            {
                target = projected;
            }
            else
            {
                // Neither hit nor projection succeeded — retain last offset.
                return lastAnnotationOffset;
            }

            // Decompose target = pointA + tParam * AB + normalDist * normalAB
            // The normal component (normalDist * normalAB) is the true perpendicular offset from the segment.
            var av = pointB - pointA;
            // This is the squared length of AB. Below 1e-18 (length under 1e-9) the projection
            // would divide by almost zero, so the whole vector from A is used as the offset.
            double tParamLen2 = Vector3D.DotProduct(av, av);
            Vector3D offset;
            if (tParamLen2 < 1e-18)
            {
                offset = target - pointA;
            }
            else
            {
                // tParam is the fraction along AB of the target's projection. For example,
                // A=(0,0,0), B=(2,0,0), target=(1,3,0) gives tParam=0.5, so the offset is (0,3,0).
                double tParam = Vector3D.DotProduct(target - pointA, av) / tParamLen2;
                Point3D parallelPoint = pointA + tParam * av;
                offset = target - parallelPoint;
            }

            this.lastAnnotationOffset = offset;
            return offset;
        }

        /// <summary>
        /// Projects a screen position onto a plane through the segment midpoint perpendicular
        /// to the camera look direction. This provides a fallback when the cursor misses geometry.
        /// </summary>
        private Point3D? ProjectOntoReferencePlane(IVisualizationView view, Point screenPosition)
        {
            var ray = view.Camera.GetRay(view, screenPosition);
            if (Ray3D.IsUndefined(ray)) return null;

            var mid = new Point3D(
                (pointA.X + pointB.X) / 2, (pointA.Y + pointB.Y) / 2, (pointA.Z + pointB.Z) / 2);

            // Plane sits at the segment midpoint, facing the camera
            var referencePlane = new Plane(mid, view.Camera.LookDirection);
            // When the ray is parallel to the plane there is no intersection; null then makes the
            // caller keep the last offset.
            var intersection = ray.GetIntersection(referencePlane);
            return Point3D.IsUndefined(intersection) ? null : intersection;
        }

        private void RebuildAnnotationPreview(IVisualizationView view, Vector3D offset)
        {
            if (previewLine != null)
            {
                previewContainer.Remove(previewLine);
                previewLine = null;
            }

            if (previewLabel != null)
            {
                previewContainer.Remove(previewLabel);
                previewLabel = null;
            }

            var ptAOffset = pointA + offset;
            var ptBOffset = pointB + offset;

            double segLen = pointA.DistanceTo(pointB);
            // Fallback directions keep the arrowheads well-defined when the segment or the offset
            // has zero length.
            var barDir = segLen > CoincidentPointThreshold ? (pointB - pointA).Normalized() : Vector3D.UnitX;
            double offLen = offset.Length;
            var offDir = offLen > CoincidentPointThreshold ? offset.Normalized() : Vector3D.UnitZ;

            // Fixed gap beyond the dimension line
            double fixedGap = Math.Max(offLen * 0.08, segLen * 0.02);
            // Arrowheads are 4% of the segment length, with a floor of 0.001 so very short
            // segments still show them. The spread is 35% of that length.
            double arrowHeadLen = Math.Max(segLen * 0.04, 0.001);
            double arrowHeadSpread = arrowHeadLen * 0.35;

            var lineBuilder = new LineGeometryBuilder();

            // Extension lines (short perpendicular stubs connecting annotation to geometry)
            if (offLen > CoincidentPointThreshold)
            {
                var extA = ptAOffset + fixedGap * offDir;
                lineBuilder.AddPolyline(new[] { pointA, extA });

                var extB = ptBOffset + fixedGap * offDir;
                lineBuilder.AddPolyline(new[] { pointB, extB });
            }

            lineBuilder.AddPolyline(new[] { ptAOffset, ptBOffset });

            var arrowA1 = ptAOffset + arrowHeadLen * barDir + arrowHeadSpread * offDir;
            var arrowA2 = ptAOffset + arrowHeadLen * barDir - arrowHeadSpread * offDir;
            lineBuilder.AddPolyline(new[] { arrowA1, ptAOffset, arrowA2 });

            var arrowB1 = ptBOffset - arrowHeadLen * barDir + arrowHeadSpread * offDir;
            var arrowB2 = ptBOffset - arrowHeadLen * barDir - arrowHeadSpread * offDir;
            lineBuilder.AddPolyline(new[] { arrowB1, ptBOffset, arrowB2 });

            previewLine = new AnnotationLineModel(factory) { Color = Colors.Yellow, Thickness = 2.0, Geometry = lineBuilder.ToLineGeometry(factory) };
            previewContainer.Add(previewLine);

            var midPoint = new Point3D(
                (ptAOffset.X + ptBOffset.X) / 2, (ptAOffset.Y + ptBOffset.Y) / 2, (ptAOffset.Z + ptBOffset.Z) / 2);
            // Shows the true A–B distance; the offset moves only where the label sits.
            string distance = FormatDistance(segLen, Precision, Unit);
            RemoveAndRecreateLabel(distance, midPoint);
        }

        private AnnotationPointModel CreatePreviewPoint(Point3D position)
        {
            var pointBuilder = new PointGeometryBuilder();
            pointBuilder.Add(position);
            return new AnnotationPointModel(factory) { Color = Colors.Yellow, Size = 8.0, Geometry = pointBuilder.ToPointGeometry(factory) };
        }

        /// <summary>
        /// Creates a fresh <see cref="BillboardTextModel"/> and adds it to the preview container.
        /// </summary>
        private void RemoveAndRecreateLabel(string text, Point3D position)
        {
            if (previewLabel != null)
            {
                previewContainer.Remove(previewLabel);
            }

            previewLabel = new BillboardTextModel(factory)
            {
                Foreground = AnnotationColorProvider(),
                Background = new Color(0, 0, 0, 160),
                BorderColor = Colors.Yellow,
                Padding = 4.0,
                Size = 14.0,
                Items = new[] { new BillboardTextItem(text, position, 0.0, 0.0) }
            };
            previewContainer.Add(previewLabel);
        }

        // ── Preview container lifecycle ─────────────────────────────

        private void EnsurePreviewContainer(IVisualizationView view)
        {
            if (previewContainer != null) return;

            previewContainer = new CompositeModel(factory);

            // Add directly to the view's root model.
            if (view.Model is CompositeModel rootModel)
            {
                rootModel.Add(previewContainer);
            }
        }

        private void ClearPreview(IVisualizationView view)
        {
            if (previewContainer != null)
            {
                // The container is emptied and detached before its reference is dropped. The
                // fields below are nulled so the null guards in later handlers hold.
                previewContainer.Clear();

                if (view.Model is CompositeModel rootModel)
                {
                    rootModel.Remove(previewContainer);
                }

                previewContainer = null;
            }

            previewLine = null;
            previewPointA = null;
            previewPointB = null;
            previewLabel = null;
        }

        // ── Hit-test helpers ────────────────────────────────────────

        /// <summary>
        /// Filters out hits on the preview geometry and already-created measurements.
        /// When Alt is held, selection highlight markers are skipped in favour of other
        /// geometry and only returned as a fallback.
        /// </summary>
        private PointHitTestResult FirstNonMeasurementHit(IVisualizationView view, Point screenPosition, ModifierKeys modifierKeys = ModifierKeys.None)
        {
            bool altHeld = modifierKeys.HasFlag(ModifierKeys.Alt);
            PointHitTestResult markerCandidate = null;
            foreach (var hit in view.HitTest(screenPosition))
            {
                if (IsOwnPreviewOrMeasurement(hit.Model))
                    continue;

                if (altHeld && IsSelectionHighlightMarker(hit.Model))
                {
                    // Remember the first marker as a fallback in case no other geometry is hit.
                    markerCandidate ??= hit;
                    continue;
                }

                return hit;
            }
            return markerCandidate;
        }

        /// <summary>
        /// Returns true if a model is a selection highlight marker (CuboidModel, SphereModel,
        /// or MeshGeometryModel without Tag) whose parent is an <see cref="ISelectionHost"/>.
        /// </summary>
        private static bool IsSelectionHighlightMarker(Model model)
        {
            // Highlight markers live under an ISelectionHost.
            if (!(model.Parent is ISelectionHost))
                return false;

            // Highlight markers: cuboid or sphere
            if (model is CuboidModel or SphereModel)
                return true;

            // MeshGeometryModel without Tag = highlight marker (not actual geometry)
            if (model is MeshGeometryModel mesh && model.Tag == null)
                return true;

            return false;
        }

        private bool IsOwnPreviewOrMeasurement(Model model)
        {
            var current = model;
            while (current != null)
            {
                // Walks up the parents, so a child of any measurement or of the preview container
                // is also excluded.
                if (current == previewContainer || current is MeasurementRenderable)
                    return true;
                current = current.Parent;
            }
            return false;
        }

        private static string FormatDistance(double distanceMetres, int precision, string unit)
        {
            var format = "F" + precision;
            double valueInDisplayUnit = ConvertDistanceToDisplayUnit(distanceMetres, unit);
            return valueInDisplayUnit.ToString(format, CultureInfo.CurrentCulture) + " " + unit;
        }

        /// <summary>
        /// Converts a distance from metres to the specified display unit.
        /// </summary>
        private static double ConvertDistanceToDisplayUnit(double distanceMetres, string unit)
        {
            // A null or empty unit leaves the value in metres, and so does an unparsable unit
            // (caught below). The label still shows the unit text.
            if (string.IsNullOrEmpty(unit))
                return distanceMetres;

            try
            {
                var targetUnit = QuantityTypes.Length.Parse(unit, CultureInfo.InvariantCulture);
                var measurementInMetres = distanceMetres * QuantityTypes.Length.Metre;
                return measurementInMetres.ConvertTo(targetUnit);
            }
            catch
            {
                // If the unit cannot be parsed, fall back to metres.
                return distanceMetres;
            }
        }

        /// <summary>
        /// Deduplicates concepts by reference, preserving order (pointA concept first).
        /// </summary>
        private static List<Concept> CollectDistinctConcepts(params Concept[] candidates)
        {
            var result = new List<Concept>();
            foreach (var c in candidates)
            {
                // Compares with List.Contains, which uses Concept's equality. Nulls from
                // unresolved picks are dropped.
                if (c != null && !result.Contains(c))
                    result.Add(c);
            }
            return result;
        }
    }
}
