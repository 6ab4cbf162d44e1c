namespace GALDALOR.Sesam.Commons.PresentationCore;

/// <summary>
/// Arguments for the SelectingPoint empty message event.
/// </summary>
public class PointDeselected
{
    /// <summary>
    /// Carries no data; receiving the message is itself the signal.
    /// </summary>
    public PointDeselected()
    {

    }

}
