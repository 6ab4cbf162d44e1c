/*
 * Hosts the analytics consent page in a WebView2 control and turns the page's posted JSON messages
 * into preference updates on the view model and, when asked, a window close. Browser setup runs
 * asynchronously from the constructor, and the message and navigation handlers are attached only
 * after it finishes. A failed navigation shows one warning and closes the window, and while no
 * preference is set the close button is hidden.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Diagnostics;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using MELVENIX.Sesam.Telemetry.Logger;
using MELVENIX.Sesam.Telemetry.PreferenceClient.DTO;
using OBBEBEX.Sigma.Presentation.Controls.Helpers;
using Microsoft.Web.WebView2.Core;
using System.Windows;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    /// <summary>
    /// Interaction logic for DataCollectionView.xaml
    /// </summary>
    public partial class DataCollectionView : UserControl
    {
        public DataCollectionView()
        {
            InitializeComponent();
            // Not awaited: the constructor returns before the browser is ready, and an
            // initialization failure is only traced, leaving the control without handlers.
            InitializeWebViewAsync();
            // Deferred to Loaded because inside the constructor neither the DataContext nor the
            // hosting window is available yet.
            Loaded += HideCloseButton;
        }

        private void HideCloseButton(object sender, RoutedEventArgs args)
        {
            if (DataContext is DataCollectionViewModel viewModel && viewModel.GetTelemetryPreference() == TelemetryPreference.Unset)
            {
                WindowStyleHelper.HideCloseButton(Window.GetWindow(this));
            }
        }
        private async void InitializeWebViewAsync()
        {
            try
            {
                // Browser profile data goes into a WebView2Setup subfolder of the telemetry log
                // directory.
                string userDataFolder = Path.Combine(EventLogger.TelemetryLogDirectory, "WebView2Setup");
                var environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder);
                await WebBrowser.EnsureCoreWebView2Async(environment);

                // Hook up message handler - no additional JS needed
                WebBrowser.CoreWebView2.WebMessageReceived += HandleDataCollectionMessage;
                // CoreWebView2 exists only after EnsureCoreWebView2Async completes, so these
                // subscriptions must follow the awaits above.
                WebBrowser.CoreWebView2.NavigationCompleted += HandleNavigationCompleted;

                // Hide status bar
                WebBrowser.CoreWebView2.Settings.IsStatusBarEnabled = false;
            }
            catch (Exception ex)
            {
                // Log any errors
                Trace.WriteLine($"WebView2 initialization error: {ex.Message}");
            }
        }

        /// <summary>
        /// Keeps repeated navigation failures from stacking up warnings, so at most one connection
        /// warning appears per view instance.
        /// </summary>
        private bool errorShown = false;
        private void HandleNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (!e.IsSuccess && !errorShown)
            {
                errorShown = true;
                // MessageBox.Show blocks until the user dismisses it, so the window closes only
                // after the warning is acknowledged.
                MessageBox.Show(
                    "Unable to connect to the product analytics service. " +
                    "Please verify your installation or try again later. If the issue persists, contact support.",
                    "Connection Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                
                var window = Window.GetWindow(this);
                window?.Close();
            }
        }

        private void HandleDataCollectionMessage(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            string message = e.TryGetWebMessageAsString();
            
            try
            {
                // Expects JSON such as {"action":"close-window","preference":"Unset"}; malformed
                // JSON throws and is logged by the catch, while the literal null deserializes to
                // null and returns.
                var messageData = JsonSerializer.Deserialize<DataCollectionMessage>(message);
                if (messageData is null) return;
                
                // Handle optin decision
                if (!Enum.TryParse<TelemetryPreference>(messageData.Preference, true, out var _))
                {
                    // Reached when the preference text is null or is not a TelemetryPreference
                    // name; the match ignores case, so "unset" is accepted.
                    Console.WriteLine($"Invalid telemetry preference: {messageData.Preference}");
                    return;
                }

                // Process ViewModel for both save button and close button
                if (DataContext is DataCollectionViewModel viewModel)
                {
                    // Passes the raw string rather than the parsed value, and saves it for every
                    // valid message whatever its action.
                    viewModel.ProcessTelemetryPreference(messageData.Preference);
                }

                // Handle window closing
                if (string.Equals(messageData.Action, "close-window", StringComparison.OrdinalIgnoreCase))
                {
                    // Only the close-window action, compared without regard to case, closes the
                    // window; any other action leaves it open after saving.
                    var window = Window.GetWindow(this);
                    window?.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error handling telemetry message: {ex.Message}");
            }
        }
    }
}
