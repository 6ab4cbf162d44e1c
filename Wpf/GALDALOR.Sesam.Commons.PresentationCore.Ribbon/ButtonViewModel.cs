/*
 * Plain button model; the id must be non-blank, as ControlViewModel enforces.
 */
namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon;

public class ButtonViewModel : ButtonBaseViewModel
{
    public ButtonViewModel(string id)
        : base(id)
    {
    }
}
