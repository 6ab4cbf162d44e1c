/*
 * Code-behind for a modal message dialog whose buttons and captions come from
 * MessageWindowViewModel. A button click sets Result and closes the window; a one-second
 * DispatcherTimer counts down and closes it with Cancel when the time runs out, writing the
 * remaining seconds into the cancel caption. Callers show it with ShowDialog or ShowWindow and
 * read Result afterwards.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using MELVENIX.Sesam.Wind.Helpers.Windows.MessageWindow.ViewModel;

namespace MELVENIX.Sesam.Wind.Helpers.Windows.MessageWindow
{
    public partial class MessageWindow
    {
        /// <summary>
        /// Starts as Cancel, so closing the window by any route other than OK or No reports Cancel.
        /// </summary>
        public MessageBoxResult Result = MessageBoxResult.Cancel;
        private int remainingTimeUntilAutoClose;
        public MessageWindowViewModel ViewModel;

        /// <param name="messages">Message text, one or more lines</param>
        public MessageWindow(string messages, string windowTitle = "", MessageBoxButton okCancel = MessageBoxButton.OKCancel,
            double scaleFactor = 1, int closeTimeInSeconds = 60)
        {
            InitializeComponent();
            
            ViewModel = new MessageWindowViewModel(windowTitle, scaleFactor, okCancel);
            DataContext = ViewModel;

            TextBlock.Text = messages;

            //Min close time will be 60 
            StartCloseTimer(closeTimeInSeconds < 60 ? 60 : closeTimeInSeconds);
        }

        /// <summary>
        /// Blocks until the dialog closes, then returns whatever a button handler or the timer
        /// stored in Result.
        /// </summary>
        public MessageBoxResult ShowWindow()
        {
            ShowDialog();
            return Result;
        }

        /// <summary>
        /// Close Timer if required
        /// </summary>
        private void StartCloseTimer(int closeTimeInSeconds)
        {
            //Allow the user some time to click the accept button 
            //hence start a timer to close the window 
            remainingTimeUntilAutoClose = closeTimeInSeconds;
            var msgBoxTimer = new DispatcherTimer();
            msgBoxTimer.Interval = TimeSpan.FromSeconds(1);
            msgBoxTimer.Tick += InfoTimerTick;
            msgBoxTimer.Start();
        }

        private void InfoTimerTick(object sender, EventArgs e)
        {
            var t = (DispatcherTimer)sender;
            // With 60 seconds the caption runs from 'Cancel in 59 sec' down to 'Cancel in 0 sec';
            // the next tick, about 61 seconds after start, stops the timer and closes.
            if (remainingTimeUntilAutoClose <= 0)
            {
                t.Stop();
                t.Tick -= InfoTimerTick;
                Result = MessageBoxResult.Cancel;
                Close();
                return;
            }
            ViewModel.CancelButtonText = $"{ViewModel.CancelButtonPrefixText} in {--remainingTimeUntilAutoClose} sec";
        }

        /// <summary>
        ///     Handle OK
        /// </summary>
        private void Button_Click_OK(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.OK;
            Close();
        }

        /// <summary>
        ///     Handle Cancel
        /// </summary>
        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
            Close();
        }

        private void Button_Click_No(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.No;
            Close();
        }

        /// <summary>
        ///     Set Window Owner
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {
            // Making the main window the owner keeps the dialog above it.
            var owner = Application.Current.MainWindow;
            Owner = owner;
        }
    }
}
