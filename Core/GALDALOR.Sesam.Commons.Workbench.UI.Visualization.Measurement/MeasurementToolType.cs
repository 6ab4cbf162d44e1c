namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Measurement;

/// <summary>
/// Identifies which measurement tool is currently active.
/// </summary>
public enum MeasurementToolType
{
	/// <summary>No measurement tool active.</summary>
	None,

	/// <summary>Two-endpoint distance measurement.</summary>
	Distance,

	/// <summary>Three-point angle measurement.</summary>
	Angle,
}
