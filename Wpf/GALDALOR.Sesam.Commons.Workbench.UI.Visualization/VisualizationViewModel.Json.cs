using System.Text.Json;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization;

public abstract partial class VisualizationViewModel
{
    /// <summary>
    /// The view as JSON: the camera that shows it, so the same view can be set up again.
    /// </summary>
    private string ExportToJson()
    {
        var camera = this.Camera;
        var view = new
        {
            CameraPosition = new[] { camera.Position.X, camera.Position.Y, camera.Position.Z },
            LookDirection = new[] { camera.LookDirection.X, camera.LookDirection.Y, camera.LookDirection.Z },
            UpDirection = new[] { camera.UpDirection.X, camera.UpDirection.Y, camera.UpDirection.Z },
            camera.FieldOfView,
            camera.NearPlaneDistance,
            camera.FarPlaneDistance,
        };
        return JsonSerializer.Serialize(view, new JsonSerializerOptions { WriteIndented = true, NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals });
    }
}
