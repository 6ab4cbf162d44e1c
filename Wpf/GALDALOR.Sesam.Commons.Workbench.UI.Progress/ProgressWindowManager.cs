using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Progress;

/// <summary>
/// Manages a modeless progress window that displays operation status to the user.
/// The window runs on its own UI thread and its XAML is loaded from embedded resources.
/// </summary>
public class ProgressWindowManager(): IDisposable, IProgress<double>
{
    private Thread progressThread;
    private Dispatcher progressDispatcher;
    private Window progressDialog;
    private ProgressViewModel viewModel;
    private volatile bool isRunning;

    /// <summary>
    /// Shows a progress window with default options.
    /// </summary>
    /// <returns>A manager instance that can be used to update progress or close the window.</returns>
    public static ProgressWindowManager Show() => Show(new ProgressWindowOptions());

    /// <summary>
    /// Shows a progress window with custom options.
    /// </summary>
    /// <param name="options">Configuration options for the progress window.</param>
    /// <returns>A manager instance that can be used to update progress or close the window.</returns>
    public static ProgressWindowManager Show(ProgressWindowOptions options)
    {
        var manager = new ProgressWindowManager();
        manager.StartProgressWindow(options);
        return manager;
    }

    /// <summary>
    /// Shows a progress window with the given initial status.
    /// The window and content are always loaded from the embedded resources.
    /// </summary>
    /// <param name="windowXamlFilePath">Not used.</param>
    /// <param name="contentXamlFilePath">Not used.</param>
    /// <param name="initialStatus">Initial status text to display.</param>
    /// <returns>A manager instance that can be used to update progress or close the window.</returns>
    public static ProgressWindowManager ShowFromFiles(string windowXamlFilePath, string contentXamlFilePath, string initialStatus = "Operation in progress...")
    {
        var options = new ProgressWindowOptions { InitialStatus = initialStatus };
        return Show(options);
    }

    /// <summary>
    /// Updates the status text displayed in the progress window.
    /// </summary>
    /// <param name="statusMsg">The new status message to display.</param>
    public void UpdateStatus(string statusMsg)
    {
        if (!isRunning || progressDispatcher == null || viewModel == null)
            return;

        // Invoke blocks the caller until the window thread has applied the change.
        progressDispatcher.Invoke(() => viewModel.StatusText = statusMsg);
    }

    /// <summary>
    /// Updates the progress bar value (0-100).
    /// </summary>
    /// <param name="value">Progress value from 0 to 100.</param>
    public void UpdateProgress(double value)
    {
        if (!isRunning || progressDispatcher == null || viewModel == null)
            return;

        progressDispatcher.Invoke(() => viewModel.SetProgress(value));
    }

    /// <summary>
    /// Sets the progress bar to indeterminate mode (infinite loading animation).
    /// </summary>
    public void SetIndeterminate()
    {
        if (!isRunning || progressDispatcher == null || viewModel == null)
            return;

        progressDispatcher.Invoke(() => viewModel.SetIndeterminate());
    }

    /// <summary>
    /// Closes the progress window and cleans up resources.
    /// </summary>
    public void Close()
    {
        if (!isRunning || progressDispatcher == null)
            return;

        progressDispatcher.Invoke(() =>
        {
            // The flag is cleared on the dispatcher thread before shutdown, so later calls return
            // early instead of invoking on a stopped dispatcher.
            isRunning = false;
            progressDialog?.Close();
            progressDispatcher.InvokeShutdown();
        });
    }

    // IProgress<double> implementation

    /// <summary>
    /// Reports progress as a value between 0.0 and 1.0.
    /// This method is called by IProgress&lt;double&gt; consumers.
    /// </summary>
    /// <param name="value">Progress value from 0.0 to 1.0.</param>
    public void Report(double value)
    {
        if (!isRunning || progressDispatcher == null || viewModel == null)
            return;

        // Convert from 0.0-1.0 to 0-100 percentage
        double percentage = value * 100;

        // Uses BeginInvoke, unlike the other updates, so IProgress reporters are not blocked
        // waiting on the UI thread.
        progressDispatcher.BeginInvoke(new Action(() =>
        {
            viewModel.SetProgress(percentage);
        }));
    }

    /// <summary>
    /// Disposes of resources used by the progress window manager.
    /// </summary>
    public void Dispose()
    {
        // Close returns early if the window never started, so Dispose can be called more than
        // once.
        Close();
        initializationCompleted?.Dispose();
    }

    private static string LoadXamlFromFile(string filePath)
    {
        try
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return null;
            }

            return File.ReadAllText(filePath);
        }
        catch (Exception exception)
        {
            throw new FileLoadException($"Failed to load XAML file: {filePath}", exception);
        }
    }

    private void InitializeProgressWindowUi(ProgressWindowOptions options)
    {
        // Create the view model
        viewModel = new ProgressViewModel
        {
            StatusText = options.InitialStatus ?? "Operation in progress..."
        };

        // Load window XAML from the embedded resources
        var windowXaml = LoadWindowXaml(options);
        if (windowXaml == null)
        {
            throw new InvalidOperationException("Failed to load window XAML from any source.");
        }

        progressDialog = (Window)System.Windows.Markup.XamlReader.Parse(windowXaml);

        // Handle window dragging if enabled
        if (options.IsMovable)
        {
            // DragMove must be called during a left-button press, which this handler guarantees.
            progressDialog.MouseLeftButtonDown += (_, _) => progressDialog.DragMove();
        }

        // Load and set content
        var contentXaml = LoadContentXaml(options);
        if (contentXaml == null)
        {
            throw new InvalidOperationException("Failed to load content XAML from any source.");
        }

        var userControl = (FrameworkElement)System.Windows.Markup.XamlReader.Parse(contentXaml);
        // Bindings in the content XAML resolve against this view model.
        userControl.DataContext = viewModel;
        progressDialog.Content = userControl;
    }

    private static string LoadWindowXaml(ProgressWindowOptions options)
    {
        var windowXaml = LoadResourceContent("ProgressWindow.xaml");
        
        if (windowXaml != null)
        {
            return windowXaml;
        }

        return null;
    }

    private static string LoadContentXaml(ProgressWindowOptions options)
    {
        var contentXaml = LoadResourceContent("ProgressContent.xaml");
        
        if (contentXaml != null)
        {
            return contentXaml;
        }

        return null;
    }

    private readonly ManualResetEvent initializationCompleted = new(false);
    private volatile Exception initializationFailure;

    private void StartProgressWindow(ProgressWindowOptions options)
    {
        progressThread = new Thread(() =>
        {
            try
            {
                InitializeProgressWindowUi(options);

                // The dispatcher is captured on the new thread. Every update call marshals through
                // it, and each returns early while it is null.
                progressDispatcher = Dispatcher.CurrentDispatcher;
                isRunning = true;
                // This is signalled before Show and Dispatcher.Run, so the caller's Show returns
                // without waiting for the message loop to start.
                initializationCompleted.Set();

                progressDialog.Show();
                // This blocks the thread in the message loop until Close calls InvokeShutdown.
                Dispatcher.Run();
            }
            catch (Exception exception)
            {
                isRunning = false;
                initializationFailure = exception;
                initializationCompleted.Set();
                // The failure is kept for the caller rather than rethrown on this thread. The event
                // is already set, so the waiting caller is not left hanging.
            }
        });

        // WPF windows need an STA thread. As a background thread it does not keep the process
        // alive on exit.
        progressThread.SetApartmentState(ApartmentState.STA);
        progressThread.IsBackground = true;
        progressThread.Start();

        // Waits up to 5 s, or 60 s with a debugger attached, for the UI thread to finish building
        // the window or fail. The thread sets the event in both cases, so a timeout means it never
        // got that far.
        if (!initializationCompleted.WaitOne(System.Diagnostics.Debugger.IsAttached ? 60000 : 5000)) // Wait for window to actually show or fail
        {
            throw new TimeoutException("Progress window initialization timed out");
        }

        // The UI thread sets isRunning to false in its catch block, so after the wait this tells
        // success apart from a failed initialization.
        if (isRunning == false)
        {
            throw new InvalidOperationException("Failed to create progress window", initializationFailure);
        }
    }

    private static string LoadResourceContent(string resourceName)
    {
        var assembly = typeof(ProgressWindowManager).Assembly;
        // The resource name is built from this fixed prefix plus the file name. A mismatch makes
        // the stream null and fails initialization.
        var resourcePath = $"OBBEBEX.Sigma.Workbench.UI.Dialogs.Progress.{resourceName}";

        using var stream = assembly.GetManifestResourceStream(resourcePath);
        if (stream == null) return null;

        using var reader = new StreamReader(stream);
        return reader.ReadToEnd();
    }
}
