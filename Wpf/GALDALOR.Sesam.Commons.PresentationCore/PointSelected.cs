using GALDALOR.Sesam.Commons.Quantities;

namespace GALDALOR.Sesam.Commons.PresentationCore;

/// <summary>
/// Arguments for the SelectingPoint empty message event.
/// </summary>
public class PointSelected
{
    /// <summary>
    /// Position in 3D space where the selection ray passed
    /// </summary>
    public Position3D Position { get; set; }

    /// <summary>
    /// Some object to which the specified position relates, e.g., a selected geometry note
    /// </summary>
    public object Tag { get; set; }
}
