/*
 * Draws a three-point angle measurement as a composite model and keeps its label in step with
 * display settings. The constructor stores the vertex, the two ray ends and the display settings,
 * then builds the children once. Those children are a single line model holding both rays and the
 * arc, three point markers and a billboard label. The points and radius cannot change after
 * construction, so later changes to precision, unit or color only rebuild the label or recolor the
 * line. Selection always takes the whole measurement as one object, and point selection and
 * highlighting are not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GALDALOR.Sesam.Commons.ConceptCore;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using Color = OBBEBEX.One.Graphics.Color;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Measurement
{
    /// <summary>
    /// Composite model that renders a three-point angle measurement:
    /// a line from Vertex to RayEndA, an arc at the vertex, and a line from Vertex to RayEndB.
    /// Also shows the angle label near the arc midpoint.
    /// </summary>
    public class AngleMeasurementRenderable : CompositeModel, ISelectionHost
    {
        /// <summary>
        /// Number of straight segments in the arc polyline, so a full arc has 33 points including
        /// both ends.
        /// </summary>
        private const int ArcSegments = 32;

        private readonly MeasurementSelectionHandler selectionHandler;
        private readonly IGraphicsFactory factory;
        /// <summary>
        /// Stays null when BuildVisuals bails out on a zero-length ray, which is why
        /// UpdateAnnotationColor checks it.
        /// </summary>
        private AnnotationLineModel annotationLineModel;
        /// <summary>
        /// Null for degenerate input, and UpdateLabel then does nothing.
        /// </summary>
        private BillboardTextModel labelModel;
        private AnnotationPointModel vertexModel;
        private AnnotationPointModel rayEndAModel;
        private AnnotationPointModel rayEndBModel;
        private Color annotationColor;
        private int precision;
        private string unit;

        public AngleMeasurementRenderable(
            IGraphicsFactory factory,
            Point3D vertex,
            Point3D rayEndA,
            Point3D rayEndB,
            double arcRadius,
            int precision = 1,
            string unit = "deg",
            Color? annotationColor = null,
            IReadOnlyList<Concept> sourceConcepts = null)
            : base(factory)
        {
            this.factory = factory;
            this.Id = Guid.NewGuid();
            this.Vertex = vertex;
            this.RayEndA = rayEndA;
            this.RayEndB = rayEndB;
            this.ArcRadius = arcRadius;
            this.precision = precision;
            this.unit = unit;
            this.annotationColor = annotationColor ?? Colors.White;
            this.SourceConcepts = sourceConcepts ?? Array.Empty<Concept>();

            // Created before BuildVisuals and handed this instance, so SelectionHandlers and
            // ClearSelection work even when no visuals were built.
            this.selectionHandler = new MeasurementSelectionHandler(this);
            // Runs last because it reads the points, radius, precision, unit and color assigned
            // above.
            this.BuildVisuals();
        }

        public Guid Id { get; }

        public IReadOnlyList<Concept> SourceConcepts { get; }

        public Point3D Vertex { get; }

        public Point3D RayEndA { get; }

        public Point3D RayEndB { get; }

        public double ArcRadius { get; }

        /// <summary>Measured angle in degrees.</summary>
        public double AngleDegrees
        {
            get
            {
                var dirA = RayEndA - Vertex;
                var dirB = RayEndB - Vertex;
                // A zero-length ray has no direction, so the angle is reported as 0 instead of
                // calling AngleBetween on a zero vector.
                if (dirA.Length < 1e-12 || dirB.Length < 1e-12)
                    return 0;
                // Degrees, as BuildVisuals converts this same call to radians with PI/180.
                return Vector3D.AngleBetween(dirA, dirB);
            }
        }

        public Point3D LabelPosition
        {
            get
            {
                // Label near vertex: bisector direction, slightly beyond the arc radius
                var dirA = RayEndA - Vertex;
                var dirB = RayEndB - Vertex;
                if (dirA.Length < 1e-12 || dirB.Length < 1e-12)
                    return Vertex;

                // The sum of two unit vectors points along the bisector. For A=(1,0,0) and
                // B=(0,1,0) it is (1,1,0), which normalizes to about (0.707,0.707,0).
                var bisector = dirA.Normalized() + dirB.Normalized();
                // Opposite rays (180°) cancel to a zero vector, so the label falls back to the
                // vertex.
                if (bisector.Length < 1e-12)
                    return Vertex;

                // Places the label at 1.15 × ArcRadius, just outside the arc. With radius 10 it
                // sits 11.5 units from the vertex along the bisector.
                return Vertex + bisector.Normalized() * (this.ArcRadius + this.ArcRadius * 0.15);
            }
        }

        public int Precision
        {
            get { return this.precision; }
            // Rebuilds the label at once, so the new format shows without rebuilding the rest.
            set { this.precision = value; this.UpdateLabel(); }
        }

        public string Unit
        {
            get { return this.unit; }
            set { this.unit = value; this.UpdateLabel(); }
        }

        public void UpdateDisplayUnit(string displayUnit)
        {
            this.unit = displayUnit;
            this.UpdateLabel();
        }

        public void UpdateAnnotationColor(Color color)
        {
            // Equal color returns early and skips the label rebuild.
            if (this.annotationColor == color)
                return;

            this.annotationColor = color;
            // Only the line model and label take the new color, while the point markers stay
            // yellow.
            if (this.annotationLineModel != null)
                this.annotationLineModel.Color = color;
            this.UpdateLabel();
        }

        #region ISelectionHost

        public IEnumerable<ISelectionHandler> SelectionHandlers
        {
            get { return new[] { this.selectionHandler }; }
        }

        public void SelectPart(
            PointHitTestResult hitTestResult,
            SelectionModifier modifier,
            ISelectionManager selectionManager)
        {
            // Toggle flips this measurement's selection state. Every other modifier replaces the
            // whole selection with it.
            if (modifier == SelectionModifier.Toggle)
            {
                if (selectionManager.IsSelected(this))
                    selectionManager.DeSelect(this);
                else
                    selectionManager.Select(this);
            }
            else
            {
                selectionManager.ClearSelection();
                selectionManager.Select(this);
            }
        }

        public void SelectPart(
            PartHitTestResult partHitTestResult,
            SelectionModifier modifier,
            ISelectionManager selectionManager)
        {
            // Keeps only the hit model and reuses the point overload, so the part details do not
            // affect selection.
            var pointHitTest = new PointHitTestResult { Model = partHitTestResult.Model };
            this.SelectPart(pointHitTest, modifier, selectionManager);
        }

        public void SelectPoint(
            Point3D hitPoint,
            Model hitModel,
            ISelectionManager selectionManager)
        {
            // Measurement visual objects don't permit node selection.
        }

        public Model HighlightPoint(
            Point3D hitPoint,
            Model hitModel,
            ISelectionManager selectionManager)
        {
            return null;
        }

        public void ClearSelection()
        {
            this.selectionHandler.ClearSelection();
        }

        #endregion

        /// <summary>Format angle for display using the current unit and precision.</summary>
        public string FormatAngle()
        {
            // Precision 1 gives "F1", so 45° with unit "deg" shows as "45.0 deg". Digits use the
            // current culture. The stored unit text is appended even when conversion failed and
            // the number is still in degrees.
            var formatSpec = "F" + this.precision;
            var angleInDisplayUnit = ConvertAngleToDisplayUnit(this.AngleDegrees, this.unit);
            return angleInDisplayUnit.ToString(formatSpec, CultureInfo.CurrentCulture) + " " + this.unit;
        }

        /// <summary>
        /// Converts angle from degrees to the given display unit using QuantityTypes.Angle.
        /// Returns the angle in degrees if conversion fails.
        /// </summary>
        private static double ConvertAngleToDisplayUnit(double angleDegrees, string unit)
        {
            // A null or empty unit leaves the value in degrees.
            if (string.IsNullOrEmpty(unit))
                return angleDegrees;

            try
            {
                // Any parse or conversion exception is swallowed and the degree value is returned.
                var targetUnit = QuantityTypes.Angle.Parse(unit, CultureInfo.InvariantCulture);
                var angle = angleDegrees * QuantityTypes.Angle.Degree;
                return angle.ConvertTo(targetUnit);
            }
            catch
            {
                return angleDegrees;
            }
        }

        /// <summary>
        /// Computes arc points in the 3D plane containing dirA and dirB.
        /// Rotates from dirA toward dirB through angle (angleRad).
        /// </summary>
        public Point3D[] ComputeArcPoints(Vector3D dirA, Vector3D dirB, double angleRad, double radius)
        {
            // Build orthonormal basis: u along dirA, v along the component of dirB perpendicular to dirA
            var u = dirA;
            // Removes dirB's component along u. This assumes u is unit length, as BuildVisuals
            // passes normalized vectors. For u=(1,0,0) and dirB=(0.707,0.707,0) this gives
            // (0,0.707,0), so v=(0,1,0).
            var vRaw = dirB - (Vector3D.DotProduct(dirB, u) * u);
            // Parallel or opposite rays leave no perpendicular direction to span a plane.
            if (vRaw.Length < 1e-12)
            {
                // Parallel rays — degenerate: return just the start point
                return new[] { this.Vertex + (radius * u) };
            }

            var v = vRaw.Normalized();
            var points = new Point3D[ArcSegments + 1];

            for (var i = 0; i <= ArcSegments; i++)
            {
                var t = (double)i / ArcSegments;
                // theta runs from 0 at i=0 to angleRad at i=32, so the arc starts on ray A and
                // ends on ray B at ArcRadius.
                var theta = t * angleRad;
                var dir = (Math.Cos(theta) * u) + (Math.Sin(theta) * v);
                points[i] = this.Vertex + (radius * dir);
            }

            return points;
        }

        private void BuildVisuals()
        {
            // Removes earlier children so the model never holds duplicates.
            this.Clear();

            var dirA = RayEndA - Vertex;
            var dirB = RayEndB - Vertex;
            var lengthA = dirA.Length;
            var lengthB = dirB.Length;

            // Bail out on degenerate input
            if (lengthA < 1e-12 || lengthB < 1e-12)
                return;

            var normA = dirA.Normalized();
            var normB = dirB.Normalized();
            // Converts to radians for the cos/sin arc and the 1e-6 threshold.
            var angleRad = Vector3D.AngleBetween(dirA, dirB) * Math.PI / 180.0;

            // Lines from vertex to ray ends
            var lineBuilder = new LineGeometryBuilder();
            // Each ray is its own two-point polyline, so the line does not join ray A's end to ray
            // B.
            lineBuilder.AddPolyline(new[] { Vertex, RayEndA });
            lineBuilder.AddPolyline(new[] { Vertex, RayEndB });

            // Arc
            if (angleRad > 1e-6)
            {
                // Only reached above 1e-6 radians. At 180° ComputeArcPoints returns a single
                // point, since the rays have no shared plane.
                var arcPoints = ComputeArcPoints(normA, normB, angleRad, ArcRadius);
                lineBuilder.AddPolyline(arcPoints);
            }

            // One model carries both rays and the arc, so one color and thickness apply to all
            // three.
            annotationLineModel = new AnnotationLineModel(factory)
            {
                Color = annotationColor,
                Thickness = 2.0,
                Geometry = lineBuilder.ToLineGeometry(factory)
            };
            Add(annotationLineModel);

            // Vertex marker
            vertexModel = this.CreatePointMarker(this.Vertex);
            // Markers are added after the lines and before the label.
            Add(vertexModel);

            // Ray end point markers
            rayEndAModel = this.CreatePointMarker(this.RayEndA);
            Add(rayEndAModel);
            rayEndBModel = this.CreatePointMarker(this.RayEndB);
            Add(rayEndBModel);

            // Angle label — billboard text that always faces the camera
            labelModel = new BillboardTextModel(factory)
            {
                Foreground = annotationColor,
                Background = new Color(0, 0, 0, 160),
                BorderColor = Colors.Cyan,
                Padding = 4.0,
                Size = 14.0,
                Items = new[] { new BillboardTextItem(this.FormatAngle(), this.LabelPosition, 0, 0) }
            };
            // The label is added last. UpdateLabel later removes and re-adds it.
            Add(labelModel);
        }

        private AnnotationPointModel CreatePointMarker(Point3D position)
        {
            var builder = new PointGeometryBuilder();
            builder.Add(position);
            // Marker color and size are fixed and do not follow annotationColor.
            return new AnnotationPointModel(factory)
            {
                Color = Colors.Yellow,
                Size = 8.0,
                Geometry = builder.ToPointGeometry(factory)
            };
        }

        private void UpdateLabel()
        {
            // No label exists when the input was degenerate, so no label is created later either.
            if (this.labelModel == null)
                return;

            // The label is replaced rather than edited. Its styling repeats BuildVisuals, so both
            // must be changed together.
            this.Remove(this.labelModel);
            this.labelModel = new BillboardTextModel(this.factory)
            {
                Foreground = this.annotationColor,
                Background = new Color(0, 0, 0, 160),
                BorderColor = Colors.Cyan,
                Padding = 4.0,
                Size = 14.0,
                Items = new[] { new BillboardTextItem(this.FormatAngle(), this.LabelPosition, 0, 0) }
            };
            this.Add(this.labelModel);
        }
    }
}
