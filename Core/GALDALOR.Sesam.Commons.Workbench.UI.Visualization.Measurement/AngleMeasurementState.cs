namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Measurement;

/// <summary>
/// State of an in-progress angle measurement workflow.
/// </summary>
public enum AngleMeasurementState
{
	/// <summary>No angle measurement in progress.</summary>
	Idle,

	/// <summary>Picking the vertex.</summary>
	PickingVertex,

	/// <summary>Picking ray B.</summary>
	PickingRayB,
}
