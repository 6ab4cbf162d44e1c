/*
 * The window calls a dialog needs: data context, content setup, modal or modeless show, and close.
 */
namespace GALDALOR.Sesam.Commons.PresentationCore
{
	public interface IDialogWindow
	{
        object DataContext { get; set; }

        void Close();

        void ConfigureContent(object view);

        bool? ShowDialog();

        void Show();
    }
}
