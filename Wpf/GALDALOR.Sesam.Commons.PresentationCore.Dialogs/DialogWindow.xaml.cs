/*
 * Hosts a dialog view inside a WPF window and ties the window's lifetime to a view model. A caller
 * sets the window's DataContext and passes the view to ConfigureContent. That method sizes and
 * places the window from the view's own DialogViewModel, and the caller then shows the window
 * through the IDialogWindow members. Loaded and Closed later call OnOpened and OnClosed on the
 * window's DataContext, which may be a different object from the view's.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.PresentationCore.Dialogs
{
    //This is the view in the MVVM pattern.
    public partial class DialogWindow : Window, IDialogWindow
    {
        public DialogWindow()
        {
            this.InitializeComponent();

            // Subscribed once in the constructor, so every instance reports opening and closing to
            // whatever DataContext it holds when the event fires.
            this.Closed += DialogWindow_Closed;
            this.Loaded += DialogWindow_Loaded;
        }

        public void ConfigureContent(object view)
        {
            this.contentControl.Content = view;

            // Sizing applies only when the view is a UserControl whose DataContext is a
            // DialogViewModel; any other view keeps the window's own sizes. For example, Width 400
            // with WindowScale 1.5 gives a window 600 wide.
            if (view is not UserControl control || control.DataContext is not DialogViewModel viewModel)
            {
                return;
            }

            //Necessary to set this explicitly since the content is loaded after InitializeComponent is invoked
            this.Width = viewModel.Width * viewModel.WindowScale;
            this.Height = viewModel.Height * viewModel.WindowScale;
            this.MinWidth = viewModel.MinWidth * viewModel.WindowScale;
            this.MinHeight = viewModel.MinHeight * viewModel.WindowScale;

            // With no WindowConfiguration, only the startup location is set, to centre on the
            // owner; resize mode, style, topmost and the taskbar settings keep their defaults.
            if (viewModel.WindowConfiguration is null)
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                return;
            }

            this.WindowStartupLocation = viewModel.WindowConfiguration.WindowStartupLocation;
            this.ResizeMode = viewModel.WindowConfiguration.ResizeMode;
            this.Topmost = viewModel.WindowConfiguration.Topmost;
            this.WindowStyle = viewModel.WindowConfiguration.WindowStyle;
            this.ShowInTaskbar = viewModel.WindowConfiguration.ShowInTaskbar;
            this.ShowActivated = viewModel.WindowConfiguration.ShowActivated;
        }

        /// <summary>
        /// The cast needs the window's DataContext to be null or a DialogViewModel; a null value is
        /// skipped by the ?. operator.
        /// </summary>
        private void DialogWindow_Closed(object sender, EventArgs e)
        {
            ((DialogViewModel)this.DataContext)?.OnClosed();
        }

        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ((DialogViewModel)this.DataContext)?.OnOpened();
        }

        object IDialogWindow.DataContext { get => this.DataContext; set => this.DataContext = value; }

        void IDialogWindow.Close()
        {
            this.Close();
        }

        bool? IDialogWindow.ShowDialog()
        {
            return this.ShowDialog();
        }

        void IDialogWindow.Show()
        {
            this.Show();
        }
    }
}
