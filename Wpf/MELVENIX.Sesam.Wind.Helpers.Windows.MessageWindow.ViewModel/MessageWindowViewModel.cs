/*
 * Holds the title, button captions and button visibilities that a message dialog binds to, and
 * raises PropertyChanged whenever one of them changes. The constructor maps a MessageBoxButton
 * choice onto three button slots: OK, Cancel and No. Text getters fall back to fixed captions when
 * their backing field is null or empty, so a caller only sets the text it wants to change. The
 * message window reads CancelButtonPrefixText and rewrites CancelButtonText once per second for
 * its countdown.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using JetBrains.Annotations;

namespace MELVENIX.Sesam.Wind.Helpers.Windows.MessageWindow.ViewModel
{
    public class MessageWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields hold only explicitly set values; null means the getter's default caption
        /// is shown.
        /// </summary>
        private string windowTitle;
        private string cancelButtonText;
        private string cancelButtonPrefixText;
        private Visibility cancelButtonVisibility;
        private string okButtonText;
        private string noButtonText;
        private Visibility noButtonVisibility;
        
        public double WindowScaleFactor { get;}

        public MessageWindowViewModel(string windowTitle, double scaleFactor, 
            MessageBoxButton messageBoxButton = MessageBoxButton.OKCancel)
        {
            WindowTitle = windowTitle;
            this.WindowScaleFactor = scaleFactor;
            // Both optional buttons start hidden; each case below turns on only the ones it uses.
            CancelButtonVisibility = Visibility.Collapsed;
            NoButtonVisibility = Visibility.Collapsed;

            switch (messageBoxButton)
            {
                case MessageBoxButton.OK:
                    this.OkButtonText = "OK";
                    break;
                // Yes/No reuses the Cancel button as the No button: both its caption and its
                // countdown prefix become No, so the timer shows e.g. 'No in 42 sec'.
                case MessageBoxButton.YesNo:
                    this.OkButtonText = "Yes";
                    this.CancelButtonText = "No";
                    this.CancelButtonPrefixText = "No";
                    this.CancelButtonVisibility = Visibility.Visible;
                    break;
                // Yes/No/Cancel shows all three buttons; Cancel and No keep their default
                // captions.
                case MessageBoxButton.YesNoCancel:
                    this.OkButtonText = "Yes";
                    this.CancelButtonVisibility = Visibility.Visible;
                    this.NoButtonVisibility = Visibility.Visible;
                    break;
                case MessageBoxButton.OKCancel:
                    this.OkButtonText = "OK";
                    this.CancelButtonVisibility = Visibility.Visible;
                    break;
                // Any other value shows OK and Cancel with default captions.
                default:
                    this.CancelButtonVisibility = Visibility.Visible;
                    break;
            }
        }

        public string WindowTitle
        {
            get
            {
                // An empty or null title shows as Messages, which is what the window gets from its
                // default empty title argument.
                return string.IsNullOrEmpty(windowTitle) ? "Messages" : windowTitle;
            }
            set
            {
                // Compares against the raw field, not the getter, so setting null when the field
                // holds an empty string still raises a change even though the displayed text stays
                // the same.
                if (windowTitle == value)
                    return;

                windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        public string CancelButtonText
        {
            get
            {
                return string.IsNullOrEmpty(cancelButtonText) ? "Cancel" : cancelButtonText;
            }
            set
            {
                if (cancelButtonText == value)
                    return;

                cancelButtonText = value;
                OnPropertyChanged(nameof(CancelButtonText));
            }
        }

        public string CancelButtonPrefixText
        {
            get
            {
                // Kept separate from CancelButtonText because the countdown overwrites that
                // caption every tick and needs the unchanged label to build each new one.
                return string.IsNullOrEmpty(cancelButtonPrefixText) ? "Cancel" : cancelButtonPrefixText;
            }
            set
            {
                if (cancelButtonPrefixText == value)
                    return;

                cancelButtonPrefixText = value;
                OnPropertyChanged(nameof(CancelButtonPrefixText));
            }
        }

        public Visibility CancelButtonVisibility
        {
            get
            {
                return cancelButtonVisibility;
            }
            set
            {
                if (cancelButtonVisibility == value)
                    return;

                cancelButtonVisibility = value;
                OnPropertyChanged(nameof(CancelButtonVisibility));
            }
        }

        public string OkButtonText
        {
            get
            {
                return string.IsNullOrEmpty(okButtonText) ? "OK" : okButtonText;
            }
            set
            {
                if (okButtonText == value)
                    return;

                okButtonText = value;
                OnPropertyChanged(nameof(OkButtonText));
            }
        }

        public string NoButtonText
        {
            get
            {
                return string.IsNullOrEmpty(noButtonText) ? "No" : noButtonText;
            }
            set
            {
                if (noButtonText == value)
                    return;

                noButtonText = value;
                OnPropertyChanged(nameof(NoButtonText));
            }
        }

        public Visibility NoButtonVisibility
        {
            get
            {
                return noButtonVisibility;
            }
            set
            {
                if (noButtonVisibility == value)
                    return;

                noButtonVisibility = value;
                OnPropertyChanged(nameof(NoButtonVisibility));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copies the delegate to a local so a handler removed on another thread between the
            // check and the call cannot cause a null reference.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
