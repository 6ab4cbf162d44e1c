/*
 * A content view model for a tool pane whose visibility can be read and set.
 */
namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public interface IToolViewModel : IContentViewModel
    {
        bool IsVisible { get; set; }
    }
}
