/*
 * Holds a camera state (position, look direction and up direction) together with the visualization
 * view model it belongs to.
 */
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.Workbench.UI.Visualization;

namespace GALDALOR.Belvara.Commons.Workbench.UI.Visualization
{
  public class CameraChangedMessage
  {
    public VisualizationViewModel Source { get; set; }
    public Point3D CameraPosition { get; set; }
    public Vector3D LookDirection { get; set; }
    public Vector3D UpDirection { get; set; }
  }
}
