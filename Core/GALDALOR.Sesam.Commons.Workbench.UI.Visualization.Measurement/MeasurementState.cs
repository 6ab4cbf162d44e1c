namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Measurement;

/// <summary>
/// State of an in-progress distance measurement workflow.
/// </summary>
public enum MeasurementState
{
	/// <summary>No measurement in progress.</summary>
	Idle,

	/// <summary>Endpoint A confirmed; waiting for endpoint B.</summary>
	PickingB,

	/// <summary>Both endpoints confirmed; waiting for the annotation label position.</summary>
	PlacingAnnotation,
}
