/*
 * Separator entry of a menu tree, built without string or icon provider.
 */
namespace GALDALOR.Sesam.Commons.PresentationCore;

public class MenuSeparatorViewModel : MenuItemViewModel
{
    public MenuSeparatorViewModel()
        : base(null, null)
    {
    }
}
