/*
 * Shows WPF message boxes behind the IMessageBoxService abstraction, translating its button, icon
 * and result enums to and from the WPF ones. Show blocks and can attach the box to an owner
 * window. ShowNonBlocking instead queues an OK-only box on the application dispatcher and returns
 * at once.
 */
using System.Windows;
using System.Threading;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public sealed class MessageBoxService : IMessageBoxService
    {
        public DialogResult Show(string message, string title = null, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None, object owner = null)
        {
            var messageBoxButtons = GetMessageBoxButtons(buttons);
            var messageBoxImage = GetMessageBoxImage(icon);
            MessageBoxResult kind;

            // An IWindowHandle wrapping a WPF Window, such as WindowHandle, is unwrapped first. A
            // bare Window is used directly, and any other owner, or null, gives an ownerless box.
            if (owner is IWindowHandle windowHandle && windowHandle.NativeWindow is Window nativeWindow)
            {
                kind =  MessageBox.Show(nativeWindow, message, title, messageBoxButtons, messageBoxImage);
            }
            else if (owner is Window window)
            {
    	        kind = MessageBox.Show(window, message, title, messageBoxButtons, messageBoxImage);
            }
            else
            {
    	        // The mapping below turns any result other than Yes, No, OK and Cancel into
    	        // DialogResult.None.
    	        kind = MessageBox.Show(message, title, messageBoxButtons, messageBoxImage);
            }

            // Map result
            return kind switch
            {
                MessageBoxResult.Yes => DialogResult.Yes,
                MessageBoxResult.No => DialogResult.No,
                MessageBoxResult.OK => DialogResult.OK,
                MessageBoxResult.Cancel => DialogResult.Cancel,
                _ => DialogResult.None // Default for None
            };
        }

        public void ShowNonBlocking(string message, string title = null, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            var messageBoxImage = GetMessageBoxImage(icon);

            // Start a background thread
            Thread thread = new Thread(() =>
            {
                // Must use Dispatcher to handle UI components across threads
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show(message, title, MessageBoxButton.OK, messageBoxImage);
                });
            });

            // The new thread only queues the work and then ends. The box itself runs later on the
            // thread that owns Application.Current.Dispatcher, so nothing appears until that
            // thread processes its queue.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// OKCancel, YesNo and YesNoCancel map by name; every other value, OK included, gives a
        /// plain OK button.
        /// </summary>
        private static MessageBoxButton GetMessageBoxButtons(MessageBoxButtons buttons)
        {
            return buttons switch
            {
                MessageBoxButtons.OKCancel => MessageBoxButton.OKCancel,
                MessageBoxButtons.YesNo => MessageBoxButton.YesNo,
                MessageBoxButtons.YesNoCancel => MessageBoxButton.YesNoCancel,
                _ => MessageBoxButton.OK// Default for None
            };
        }

        /// <summary>
        /// Question, Error, Information and Warning map by name; any other icon shows no image.
        /// </summary>
        private static MessageBoxImage GetMessageBoxImage(MessageBoxIcon icon)
        {
            return icon switch
            {
                MessageBoxIcon.Question => MessageBoxImage.Question,
                MessageBoxIcon.Error => MessageBoxImage.Error,
                MessageBoxIcon.Information => MessageBoxImage.Information,
                MessageBoxIcon.Warning => MessageBoxImage.Warning,
                _ => MessageBoxImage.None// Default for None
            };
        }
    }
}
