using GALDALOR.Sesam.Commons.Quantities;
using QuantityTypes;
using Point3D = OBBEBEX.One.Geometry.Point3D;
using Vector3D = OBBEBEX.One.Geometry.Vector3D;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Converts model quantities to visual units through the static ViewSetting conversions, not the
/// stored instance.
/// </summary>
public class RenderOptions
{
    public RenderOptions(ViewSetting viewSettings)
    {
        ViewSettings = viewSettings;
    }

    /// <summary>
    /// The instance given to the constructor; the Convert overloads do not read it.
    /// </summary>
    public ViewSetting ViewSettings { get; private set; }

    /// <summary>
    /// Converts the specified length to a visual equivalent using <see cref="ViewSettings.ScaleFactor"/>.
    /// </summary>
    /// <param name="length">the length</param>
    /// <returns>The result of the conversion.</returns>
    public double Convert(Length length) => ViewSetting.Convert(length);

    /// <summary>
    /// Converts the specified length to a visual equivalent using <see cref="ViewSettings.ScaleFactor"/>.
    /// </summary>
    /// <param name="length">the length</param>
    /// <returns>The result of the conversion.</returns>
    public double Convert(Length? length) => length == null ? 0 : Convert(length.Value);

    /// <summary>
    /// Converts the specified position to a visual equivalent using <see cref="ViewSettings.ScaleFactor"/>.
    /// </summary>
    /// <param name="position">the point</param>
    /// <returns>The result of the conversion.</returns>
    public Point3D Convert(Position3D position) => ViewSetting.Convert(position);

    /// <summary>
    /// Converts the specified position to a visual equivalent using <see cref="ViewSettings.ScaleFactor"/>.
    /// </summary>
    /// <param name="direction">the direction</param>
    /// <returns>The result of the conversion.</returns>
    public Vector3D Convert(Direction3D direction) => ViewSetting.Convert(direction);

    /// <summary>
    /// The render state.
    /// </summary>
    public RenderState State { get; set; }
}
