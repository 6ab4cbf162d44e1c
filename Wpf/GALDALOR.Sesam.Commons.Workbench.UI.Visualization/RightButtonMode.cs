namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization;

/// <summary>
/// Defines the possible functionalities for the right mouse button
/// </summary>
public enum RightButtonMode
{
	/// <summary>
	/// Rotate mode. Default mode for right button
	/// </summary>
	Rotate,

	/// <summary>
	/// Zoom in-out
	/// </summary>
	Zoom,

	/// <summary>
	/// Pan mode. The model view plane is kept in place for any zooming.
	/// </summary>
	Pan,

	/// <summary>
	/// Zoom Rectangle mode. Zoom-in on rectangle
	/// </summary>
	ZoomRectangle,

	/// <summary>
	/// Set target (focal point) for rotation.
	/// </summary>
	SetTarget
}
