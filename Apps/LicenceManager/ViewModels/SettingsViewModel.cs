/*
 * Backs a settings view for the licence manager. The constructor copies logging, ping-check,
 * feature-check and retry options from the product suite's licence configuration into bindable
 * properties, and uses fixed defaults when no configuration is present. Read-only properties show
 * the product, the licence mode, and either the cloud access key or the lease entitlements,
 * depending on that mode. Log file locations are derived from LogFilePath, and commands open them
 * or start a log analysis dialog. OK and Cancel are handed to the product suite view model, and
 * validation covers the log path and the retry delay.
 */
using Avalonia.Controls.ApplicationLifetimes;
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using MELVENIX.One.Licensing.Thales.LicenseManager.Views;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using static MELVENIX.One.Licensing.Thales.LicenseManager.Services.TranslationManager;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

public class SettingsViewModel : ViewModelBase, INotifyDataErrorInfo {
    private ProductSuiteViewModel _productSuiteViewModel;
    /// <summary>
    /// Kept in a field because it is both the first entry of LogLevels and the fallback selection
    /// when the configured level matches no entry.
    /// </summary>
    private readonly ComboBoxItem _debug = new ComboBoxItem { Text = Translate("LogLevelDebug"), Value = "Debug" };

    public ComboBoxItem[] LogLevels { get; }

    public string ScpEnvironmentVariable => Environment.GetEnvironmentVariable("SCP_CONFIG_FILEPATH_DNVAS") ?? "";
    public string Product => _productSuiteViewModel?.Description ?? "";
    public string LicenceMode => _productSuiteViewModel?.LicenceMode.GetDisplayName() ?? "N/A";
    public bool DisplayAccessKey => _productSuiteViewModel.LicenceMode == LicenseMode.Cloud;
    public bool DisplayEntitlements => _productSuiteViewModel.LicenceMode == LicenseMode.Lease;
    public bool DisplayLogToConsoleOption { get; private set; } = true;
    public string AccessKey => _productSuiteViewModel?.LicenceMode == LicenseMode.Cloud ?
        ScpConfigFileUtils.GetCloudConnectRegistrationToken() : "";
    /// <summary>
    /// Joins lease entitlements with commas, so ["A", "B"] becomes "A,B". It is empty when the mode
    /// is not Lease or when there are no entitlements.
    /// </summary>
    public string Entitlements => _productSuiteViewModel?.LicenceMode == LicenseMode.Lease ?
        string.Join(",", _productSuiteViewModel?.Entitlements ?? []) : "";
    public bool ConsoleLoggingEnabled { get; set; }
    public string LogFilePath { get; set; } = "";
    public string VendorUsageData { get; set; } = "";

    public ComboBoxItem LogLevel { get; set; }

    /// <summary>
    /// These backing-field properties raise OnPropertyChanged on every set. The auto-properties
    /// above do not.
    /// </summary>
    private bool loggingEnabled;
    public bool LoggingEnabled {
        get => loggingEnabled;
        set {
            loggingEnabled = value;
            OnPropertyChanged(nameof(LoggingEnabled));
        }
    }

    private bool thalesLoggingEnabled;
    public bool ThalesLoggingEnabled {
        get => thalesLoggingEnabled;
        set {
            thalesLoggingEnabled = value;
            OnPropertyChanged(nameof(ThalesLoggingEnabled));
        }
    }

    private bool disablePingCheck;
    public bool DisablePingCheck {
        get => disablePingCheck;
        set {
            disablePingCheck = value;
            OnPropertyChanged(nameof(DisablePingCheck));
        }
    }

    private bool checkAllFeaturesForProductAvailability;
    public bool CheckAllFeaturesForProductAvailability {
        get => checkAllFeaturesForProductAvailability;
        set {
            checkAllFeaturesForProductAvailability = value;
            OnPropertyChanged(nameof(CheckAllFeaturesForProductAvailability));
        }
    }

    private int maxRetryDelayMs;
    public int MaxRetryDelayMs {
        get => maxRetryDelayMs;
        set {
            maxRetryDelayMs = value;
            OnPropertyChanged(nameof(MaxRetryDelayMs));
        }
    }

    public ReactiveCommand<Unit, Unit> OKCommand { get; init; }
    public ReactiveCommand<Unit, Unit> CancelCommand { get; init; }
    public ReactiveCommand<Unit, Unit> OpenLogfileCommand { get; init; }
    public ReactiveCommand<Unit, Unit> OpenNativeLogfileCommand { get; init; }
    public ReactiveCommand<Unit, Unit> OpenExtendedLogfileCommand { get; init; }
    public ReactiveCommand<Unit, Unit> AnalyzeLogsCommand { get; init; }
    /// <summary>
    /// Directory part of the home-expanded LogFilePath, or empty when there is none. Both the .NET
    /// and native log paths are resolved against it.
    /// </summary>
    private string LogDirectory => Path.GetDirectoryName(StringUtils.ExpandHomeDirectory(LogFilePath)) ?? "";
    /// <summary>
    /// Picks the newest file in the log directory that matches the pattern, so the command follows
    /// rolled log files rather than a fixed name.
    /// </summary>
    private string DotNetLogFilePath => FileUtils.GetNewestFile(LogDirectory, "LicenceComponentLogs-*.log");
    private string NativeLogFilePath => Path.Combine(LogDirectory, "NativeLicenceComponentLogs.log");
    private string ExtendedLogFilePath => StringUtils.ExpandHomeDirectory(LogFilePath);
    public bool LogFileExists => !string.IsNullOrEmpty(DotNetLogFilePath) && File.Exists(DotNetLogFilePath);
    public bool NativeLogFileExists => !string.IsNullOrEmpty(NativeLogFilePath) && File.Exists(NativeLogFilePath);
    public bool ExtendedLogFileExists => !string.IsNullOrEmpty(ExtendedLogFilePath) && File.Exists(ExtendedLogFilePath);
    /// <summary>
    /// True when at least one of the three log files exists on disk. Each check touches the file
    /// system every time it is read.
    /// </summary>
    public bool AnalyzeLogsEnabled => LogFileExists || NativeLogFileExists || ExtendedLogFileExists;

    public SettingsViewModel(ProductSuiteViewModel productSuiteViewModel) {
        LogLevels = [
            _debug,
            new ComboBoxItem { Text = Translate("LogLevelInformation"), Value = "Information" },
            new ComboBoxItem { Text = Translate("LogLevelWarning"), Value = "Warning" },
            new ComboBoxItem { Text = Translate("Error"), Value = "Error" }
        ];
        // Every option below is read through null-conditionals, so a missing licence service or
        // configuration yields the defaults instead of throwing.
        var configuration = productSuiteViewModel.LicenseService?.LicenseConfiguration;
        VendorUsageData = productSuiteViewModel?.LicenseService?.GetVendorUsageData();
        // Stored before the commands are built, because OK and Cancel bind directly to methods of
        // this instance.
        _productSuiteViewModel = productSuiteViewModel;
        LoggingEnabled = configuration?.LoggingEnabled ?? false;
        ThalesLoggingEnabled = configuration?.ThalesLoggingEnabled ?? false;
        LogFilePath = (configuration?.LogFilePath is string configuredLogFilePath ? StringUtils.ExpandHomeDirectory(configuredLogFilePath) : null) ?? "";
        // Matches the enum's name against the item values, so a configured Warning level selects
        // the "Warning" item. Any name not in the list falls back to Debug.
        LogLevel = LogLevels.FirstOrDefault(l => l?.Value == (configuration?.LogLevel.ToString() ?? "")) ?? _debug;
        ConsoleLoggingEnabled = configuration?.LogToConsole ?? false;
        DisablePingCheck = configuration?.DisablePingCheck ?? false;
        CheckAllFeaturesForProductAvailability = configuration?.CheckAllFeaturesForProductAvailability ?? false;
        // The 30,000 ms default lies inside the 1,000–60,000 ms range that GetErrors accepts.
        MaxRetryDelayMs = configuration?.MaxRetryDelayMs ?? 30_000;
        DisplayLogToConsoleOption = configuration?.DisplayLogToConsoleOption ?? true;
        OKCommand = ReactiveCommand.CreateFromTask(_productSuiteViewModel.SaveSettings);
        CancelCommand = ReactiveCommand.CreateFromTask(_productSuiteViewModel.CancelSettingsUpdate);
        OpenLogfileCommand = ReactiveCommand.Create(OpenLogfile);
        OpenNativeLogfileCommand = ReactiveCommand.Create(OpenNativeLogfile);
        OpenExtendedLogfileCommand = ReactiveCommand.Create(OpenExtendedLogfile);
        AnalyzeLogsCommand = ReactiveCommand.CreateFromTask(AnalyzeLogsAsync);
    }

    private void OpenLogfile() => OpenFileInDefaultEditor(DotNetLogFilePath);
    private void OpenNativeLogfile() => OpenFileInDefaultEditor(NativeLogFilePath);
    private void OpenExtendedLogfile() => OpenFileInDefaultEditor(ExtendedLogFilePath);

    /// <summary>
    /// The dialog's view model is attached and the analysis of LogDirectory is started before the
    /// dialog is shown.
    /// </summary>
    private async Task AnalyzeLogsAsync() {
        var dialog = new LogAnalysisDialog();
        var viewModel = new LogAnalysisDialogViewModel();
        dialog.DataContext = viewModel;
        var logDirectory = LogDirectory;
        viewModel.AnalyzeAsync(logDirectory);
        // With a classic desktop lifetime and a main window, the dialog is modal and awaited.
        // Otherwise it is shown non-modally and this method returns at once.
        var mainWindow = (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (mainWindow != null) {
            await dialog.ShowDialog(mainWindow);
        } else {
            dialog.Show();
        }
    }

    /// <summary>
    /// Returns silently for an empty or missing path. UseShellExecute makes the operating system
    /// open the file with its associated application.
    /// </summary>
    private static void OpenFileInDefaultEditor(string filePath) {
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) {
            return;
        }
        var startInfo = new ProcessStartInfo { FileName = filePath, UseShellExecute = true };
        Process.Start(startInfo);
    }

    /// <summary>
    /// Yields translated messages only for LogFilePath and MaxRetryDelayMs. Any other property name
    /// gives an empty sequence.
    /// </summary>
    public IEnumerable GetErrors(string propertyName) {
        if (propertyName == nameof(LogFilePath) && string.IsNullOrEmpty(LogFilePath)) {
            yield return Translate("LogFilePathRequired");
        }

        // Each check runs independently, so one path can produce several messages. For example, a
        // relative path with no extension fails both the fully-qualified check and the extension
        // check.
        if (propertyName == nameof(LogFilePath)) {
            var expandedLogFilePath = StringUtils.ExpandHomeDirectory(LogFilePath);
            if (string.IsNullOrEmpty(expandedLogFilePath)) {
                yield return Translate("LogFilePathRequired");
            }

            if (Directory.Exists(Path.GetDirectoryName(expandedLogFilePath)) is false) {
                yield return Translate("LogFilePathDirectoryDoesNotExist");
            }

            if (Path.IsPathFullyQualified(expandedLogFilePath) is false) {
                yield return Translate("LogFilePathMustBeAValidPath");
            }

            if (Path.HasExtension(expandedLogFilePath) is false) {
                yield return Translate("LogFilePathMustHaveAnExtension");
            }
        }

        if (propertyName == nameof(MaxRetryDelayMs)) {
            // The bounds are inclusive: 1,000 and 60,000 pass, while 999 or 60,001 yield the
            // message.
            if (MaxRetryDelayMs < 1000 || MaxRetryDelayMs > 60_000) {
                yield return Translate("MaxRetryDelayMustBeBetween1And60Seconds");
            }
        }
    }

    /// <summary>
    /// Re-runs validation for both properties on every read instead of caching the result.
    /// </summary>
    public bool HasErrors => GetErrors(nameof(LogFilePath)).Cast<object>().Any() || GetErrors(nameof(MaxRetryDelayMs)).Cast<object>().Any();
    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;
}
