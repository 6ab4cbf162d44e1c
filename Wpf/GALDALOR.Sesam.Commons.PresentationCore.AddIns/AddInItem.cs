namespace GALDALOR.Sesam.Commons.PresentationCore.AddIns
{
    /// <summary>
    /// Base class for AddIn components.
    /// </summary>

    public abstract class AddInItem
    {
    }
}
