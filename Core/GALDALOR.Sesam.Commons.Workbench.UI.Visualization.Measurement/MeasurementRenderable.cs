using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;

using GALDALOR.Sesam.Commons.ConceptCore;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Color = OBBEBEX.One.Graphics.Color;
using Colors = OBBEBEX.One.Graphics.Colors;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Measurement;

/// <summary>
/// Composite model representing a single measurement: ruler lines, endpoint markers,
/// and a distance label, all rendered in world coordinates.
/// </summary>
public class MeasurementRenderable : CompositeModel, ISelectionHost
{
	private readonly MeasurementSelectionHandler selectionHandler;
	private readonly IGraphicsFactory factory;

	private AnnotationLineModel? annotationLineModel;
	private BillboardTextModel? labelModel;
	private AnnotationPointModel? pointAModel;
	private AnnotationPointModel? pointBModel;

	private Color annotationColor;
	private int precision;
	private string unit;

	public MeasurementRenderable(
		IGraphicsFactory factory,
		Point3D pointA,
		Point3D pointB,
		Vector3D offset,
		int precision = 3,
		string unit = "m",
		Color? annotationColor = null,
		IReadOnlyList<Concept>? sourceConcepts = null)
		: base(factory)
	{
		this.factory = factory;
		Id = Guid.NewGuid();
		PointA = pointA;
		PointB = pointB;
		Offset = offset;
		this.precision = precision;
		this.unit = unit;
		this.annotationColor = annotationColor ?? Colors.White;
		SourceConcepts = sourceConcepts ?? [];
		selectionHandler = new MeasurementSelectionHandler(this);
		BuildVisuals();
	}

	public Guid Id { get; }
	public IReadOnlyList<Concept> SourceConcepts { get; }
	public Point3D PointA { get; }
	public Point3D PointB { get; }

	/// <summary>
	/// Midpoint of the two endpoints shifted by the measurement plane Offset.
	/// </summary>
	public Point3D LabelPosition
	{
		get
		{
			var a = PointA + Offset;
			var b = PointB + Offset;
			return new Point3D(
				(a.X + b.X) / 2.0,
				(a.Y + b.Y) / 2.0,
				(a.Z + b.Z) / 2.0);
		}
	}

	/// <summary>
	/// Perpendicular offset from the point-to-point line, defining the measurement plane.
	/// </summary>
	public Vector3D Offset { get; }

	/// <summary>Straight-line distance between the two endpoints in model metres.</summary>
	public double Distance => PointA.DistanceTo(PointB);

	/// <summary>Number of decimal places shown in the label.</summary>
	public int Precision
	{
		get => precision;
		set { precision = value; UpdateLabel(); }
	}

	/// <summary>
	/// The display unit string (e.g. "m", "mm", "cm", "in", "ft", "yd").
	/// Used by <see cref="FormatDistance"/> to convert the internal metre distance.
	/// </summary>
	public string Unit
	{
		get => unit;
		set { unit = value; UpdateLabel(); }
	}

	public IEnumerable<ISelectionHandler> SelectionHandlers => [selectionHandler];

	public void SelectPart(PointHitTestResult hitTestResult, SelectionModifier modifier, ISelectionManager selectionManager)
	{
		// Control toggles this measurement in the current selection; any other modifier makes it
		// the only selected item.
		if (modifier == SelectionModifier.Control)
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

	public void SelectPart(PartHitTestResult partHitTestResult, SelectionModifier modifier, ISelectionManager selectionManager)
	{
		// Only the model is carried over; the point overload does not read any other hit data.
		var pointHit = new PointHitTestResult { Model = partHitTestResult.Model };
		SelectPart(pointHit, modifier, selectionManager);
	}

	public void SelectPoint(Point3D hitPoint, Model hitModel, ISelectionManager selectionManager)
	{
	}

	public Model? HighlightPoint(Point3D hitPoint, Model hitModel, ISelectionManager selectionManager)
	{
		return null;
	}

	public void ClearSelection()
	{
		selectionHandler.ClearSelection();
	}

	/// <summary>
	/// Updates the display unit and refreshes the label.
	/// </summary>
	public void UpdateDisplayUnit(string unit)
	{
		this.unit = unit;
		UpdateLabel();
	}

	/// <summary>
	/// Updates the accent color used by the ruler lines and label foreground.
	/// </summary>
	public void UpdateAnnotationColor(Color color)
	{
		// Skipping an unchanged colour avoids rebuilding the label model.
		if (annotationColor == color)
			return;

		annotationColor = color;
		if (annotationLineModel is not null)
			annotationLineModel.Color = color;
		UpdateLabel();
	}

	/// <summary>
	/// Returns the distance formatted with <see cref="Precision"/> decimal places
	/// and converted to <see cref="Unit"/>.
	/// </summary>
	public string FormatDistance()
	{
		// A negative precision yields an invalid "F" format string and makes ToString throw.
		var format = "F" + precision.ToString();
		var value = ConvertDistanceToDisplayUnit(Distance, unit);
		// The number follows the user's culture, while the unit is parsed invariantly, so the
		// separator may differ between display and parsing.
		return value.ToString(format, CultureInfo.CurrentCulture) + " " + unit;
	}

	/// <summary>
	/// Converts a distance from model metres to the requested display unit.
	/// Falls back to metres when the unit string is not recognised.
	/// </summary>
	private static double ConvertDistanceToDisplayUnit(double distanceMetres, string unit)
	{
		if (string.IsNullOrEmpty(unit))
			return distanceMetres;
		try
		{
			// Any parse or conversion failure falls back to metres, yet FormatDistance still
			// appends the unrecognised unit string.
			var targetUnit = QuantityTypes.Length.Parse(unit, CultureInfo.InvariantCulture);
			var measured = distanceMetres * QuantityTypes.Length.Metre;
			return measured.ConvertTo(targetUnit);
		}
		catch (Exception)
		{
			return distanceMetres;
		}
	}

	private void BuildVisuals()
	{
		// Clearing first lets this be called again without stacking duplicate child models.
		Clear();

		var shiftedA = PointA + Offset;
		var shiftedB = PointB + Offset;

		var lineLength = PointA.DistanceTo(PointB);
		// A zero-length measurement has no direction, so UnitX stands in to keep Normalize from
		// dividing by zero.
		var lineDir = lineLength > 1e-9 ? (PointB - PointA).Normalized() : Vector3D.UnitX;
		var offsetLength = Offset.Length;
		// With no offset the ruler lies on the endpoints, and UnitZ still gives the ticks and
		// extension lines a direction.
		var offsetDir = offsetLength > 1e-9 ? Offset.Normalized() : Vector3D.UnitZ;
		// Extension lines overshoot the ruler by 8% of the offset or 2% of the length, whichever
		// is larger; offset 1 and length 10 gives 0.2.
		var extension = Math.Max(offsetLength * 0.08, lineLength * 0.02);
		// Ticks scale with the measured length but never drop below 0.001, so short measurements
		// still show them; length 10 gives 0.4, with a tick spread of 0.14.
		var tickLength = Math.Max(lineLength * 0.04, 0.001);
		var tickOffset = tickLength * 0.35;

		var lineBuilder = new LineGeometryBuilder();
		var extensionAEnd = shiftedA + extension * offsetDir;
		// Extension lines run from the picked point past the shifted ruler end, so the ruler reads
		// as offset from the geometry.
		lineBuilder.AddPolyline([PointA, extensionAEnd]);
		var extensionBEnd = shiftedB + extension * offsetDir;
		lineBuilder.AddPolyline([PointB, extensionBEnd]);
		lineBuilder.AddPolyline([shiftedA, shiftedB]);

		var tickAPos = shiftedA + tickLength * lineDir + tickOffset * offsetDir;
		var tickANeg = shiftedA + tickLength * lineDir - tickOffset * offsetDir;
		// Each end draws an arrowhead-like chevron pointing outward; B subtracts lineDir so its
		// chevron opens the other way.
		lineBuilder.AddPolyline([tickAPos, shiftedA, tickANeg]);
		var tickBPos = shiftedB - tickLength * lineDir + tickOffset * offsetDir;
		var tickBNeg = shiftedB - tickLength * lineDir - tickOffset * offsetDir;
		lineBuilder.AddPolyline([tickBPos, shiftedB, tickBNeg]);

		annotationLineModel = new AnnotationLineModel(factory)
		{
			Color = annotationColor,
			Thickness = 2.0,
			Geometry = lineBuilder.ToLineGeometry(factory)
		};
		Add(annotationLineModel);

		var pointAGeometry = new PointGeometryBuilder();
		pointAGeometry.Add(PointA);
		pointAModel = new AnnotationPointModel(factory)
		{
			Color = Colors.Yellow,
			Size = 8.0,
			Geometry = pointAGeometry.ToPointGeometry(factory)
		};
		Add(pointAModel);

		var pointBGeometry = new PointGeometryBuilder();
		pointBGeometry.Add(PointB);
		pointBModel = new AnnotationPointModel(factory)
		{
			Color = Colors.Yellow,
			Size = 8.0,
			Geometry = pointBGeometry.ToPointGeometry(factory)
		};
		Add(pointBModel);

		labelModel = new BillboardTextModel(factory)
		{
			Foreground = annotationColor,
			Background = new Color(0, 0, 0, 160),
			BorderColor = Colors.Yellow,
			Padding = 4.0,
			Size = 14.0,
			Items = [new BillboardTextItem(FormatDistance(), LabelPosition, 0.0, 0.0)]
		};
		Add(labelModel);
	}

	private void UpdateLabel()
	{
		// The label is only null before BuildVisuals runs, so setters called during construction
		// are skipped.
		if (labelModel is null)
			return;

		// The label is replaced, not edited, so the text and position are taken from
		// FormatDistance and LabelPosition each time.
		Remove(labelModel);
		labelModel = new BillboardTextModel(factory)
		{
			Foreground = annotationColor,
			Background = new Color(0, 0, 0, 160),
			BorderColor = Colors.Yellow,
			Padding = 4.0,
			Size = 14.0,
			Items = [new BillboardTextItem(FormatDistance(), LabelPosition, 0.0, 0.0)]
		};
		Add(labelModel);
	}
}
