/*
 * Abstract base for ribbon models that hold children; adds nothing.
 */
namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon;

public abstract class ItemsControlViewModel : ControlViewModel
{
    protected ItemsControlViewModel(string id)
        : base(id)
    {
    }
}
