/*
 * Drives the licence manager end to end on Avalonia's headless platform. Each test writes a
 * product configuration file into the licensing test folder, resets the static argument holder and
 * parses switches as the program does, then runs App's start-up under a new desktop lifetime.
 * Start records opened windows through a class-level WindowOpenedEvent handler. MainWindowOf waits
 * for the main view model to leave the loading page and hide its busy overlay, and Until polls any
 * condition for about six seconds before asserting it. Tests then act through commands, key
 * presses or properties and check titles, pages, information bar state and saved files.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenseManager;
using MELVENIX.One.Licensing.Thales.LicenseManager.Pages;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;
using System.Reactive.Linq;
using MELVENIX.One.Licensing.Thales.LicenseManager.Views;
using Tests.Licensing;

[assembly: AvaloniaTestApplication(typeof(Tests.LicenceManager.LicenceManagerTestApp))]

namespace Tests.LicenceManager;

/// <summary>The licence manager's App on Avalonia's headless platform.</summary>
public static class LicenceManagerTestApp
{
    /// <summary>
    /// The assembly attribute above makes this the headless session's application. UseReactiveUI is
    /// needed because the tests execute the view models' commands as observables.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions()).UseReactiveUI();
}

/// <summary>
/// The licence manager started as Program.Main starts it (its switches, then App's start-up under a
/// desktop lifetime), with product configuration files in the licensing test folder. The licence
/// source is the refusing Sentinel stand-in.
/// </summary>
[Collection("Licensing")]
public class LicenceManagerTests(LicensingEnvironment environment) : IDisposable
{
    // App registers its translations with the licensing client; the client's own tests run without them.
    public void Dispose() => MELVENIX.One.Licensing.Thales.TranslationService.TranslationProvider = null;

    /// <summary>
    /// This is one product named Core with feature SCORE. Tests append it after a licence mode
    /// element and expect a single licence named Core from it.
    /// </summary>
    private const string Product =
        "<Product index=\"0\"><Name>Core</Name><DisplayName>Core</DisplayName><FeatureNames>SCORE</FeatureNames></Product>";

    /// <summary>The windows the program opened (the lifetime tracks windows only once started).</summary>
    private readonly List<Window> opened = [];

    /// <summary>
    /// Every AppArguments field is reset before parsing because the fields are static and would
    /// otherwise carry an earlier test's switches into this start. The method returns once the
    /// first window has opened. With --product or a single configuration file that window is the
    /// main window; with two files it is the suite selection window.
    /// </summary>
    private async Task<ClassicDesktopStyleApplicationLifetime> Start(params string[] args)
    {
        // The handler is removed when Start returns. A test that needs later windows, such as the
        // log analysis dialog, must register its own handler.
        using var _ = Window.WindowOpenedEvent.AddClassHandler<Window>((window, _) => opened.Add(window));
        AppArguments.Product = AppArguments.Language = AppArguments.ErrorMessage = string.Empty;
        AppArguments.AdminMode = AppArguments.SkipLangBar = AppArguments.LocalDirectoriesOnly = false;
        Program.ParseArguments(args);
        // The session's App holds the resources; a second App instance runs the start-up under a desktop lifetime.
        var desktop = new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown };
        new App { ApplicationLifetime = desktop }.OnFrameworkInitializationCompleted();
        // This waits for any window, not for the main window, because start-up may open the suite
        // selection instead.
        await Until(() => opened.Count > 0);
        return desktop;
    }

    private static async Task<MainViewModel> MainWindowOf(ClassicDesktopStyleApplicationLifetime desktop)
    {
        // The main window's DataContext is set first and the suite leaves LoadingPage later.
        // Casting earlier could meet a null context or a page that is still loading.
        await Until(() => desktop.MainWindow?.DataContext is MainViewModel { ProductSuite.CurrentPage: not LoadingPage });
        var viewModel = (MainViewModel)desktop.MainWindow!.DataContext!;
        // This waits for the busy overlay as well, so that asserts on licences and messages see
        // the finished load.
        await Until(() => !viewModel.IsBusyOverlayVisible);
        return viewModel;
    }

    /// <summary>
    /// Until polls up to 300 times at 20 ms, about 6 seconds, then asserts the condition once more.
    /// A timeout therefore fails at this call instead of letting later asserts meet half-finished
    /// state.
    /// </summary>
    private static async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 300 && !condition(); i++)
        {
            await Task.Delay(20);
        }
        Assert.True(condition());
    }

    [AvaloniaFact]
    public async Task MainWindowOpensForTheProductOfItsConfigurationFile()
    {
        // The expected title puts the product name before the English caption. In Network mode the
        // page shown is ParallelActivationPage.
        environment.WriteProductConfiguration("LmMain", "<LicenceMode>Network</LicenceMode>" + Product);

        var desktop = await Start("--product", "LmMain", "--versionSLA", "2026-01-01");
        var viewModel = await MainWindowOf(desktop);

        Assert.IsType<MainWindow>(desktop.MainWindow);
        Assert.True(desktop.MainWindow!.IsVisible);
        Assert.Equal("LmMain - Licence Activation", desktop.MainWindow.Title);
        Assert.False(viewModel.IsCriticalError);
        Assert.IsType<ParallelActivationPage>(viewModel.ProductSuite.CurrentPage);
        Assert.Equal("Core", Assert.Single(viewModel.ProductSuite.Licences).Name);
        desktop.MainWindow.Close();
    }

    [AvaloniaFact]
    public async Task TwoConfigurationFilesShowTheSuiteSelectionFirst()
    {
        environment.WriteProductConfiguration("LmSuiteA", "<LicenceMode>Network</LicenceMode>" + Product);
        environment.WriteProductConfiguration("LmSuiteB", "<LicenceMode>Network</LicenceMode>" + Product);

        // No --product switch is passed, so only the selection window opens and MainWindow stays
        // null until a suite is chosen. The checks use Contains, so other configuration files in
        // the folder do not fail them.
        var desktop = await Start();
        var selection = Assert.IsType<ProductSuiteSelectionWindow>(Assert.Single(opened));
        Assert.Null(desktop.MainWindow);
        Assert.Contains("LmSuiteA", selection.AvailableProductSuites);
        Assert.Contains("LmSuiteB", selection.AvailableProductSuites);

        selection.SelectedProductSuite = "LmSuiteB";
        // Enter on the selection window confirms the chosen suite, and the main window is then
        // built for that suite.
        selection.KeyPressQwerty(PhysicalKey.Enter, RawInputModifiers.None);

        var viewModel = await MainWindowOf(desktop);
        Assert.Equal("LmSuiteB", viewModel.ProductSuite.Name);
        Assert.Equal("LmSuiteB - Licence Activation", desktop.MainWindow!.Title);
        desktop.MainWindow.Close();
    }

    [AvaloniaFact]
    public async Task LanguageBarChangesTheTexts()
    {
        environment.WriteProductConfiguration("LmLanguage", "<LicenceMode>Network</LicenceMode>" + Product);
        var desktop = await Start("--product", "LmLanguage");
        var viewModel = await MainWindowOf(desktop);
        var window = desktop.MainWindow!;
        // Each language has a text for every English key.
        static IEnumerable<object> Keys(string language) =>
            ((ResourceDictionary)AvaloniaXamlLoader.Load(new Uri($"avares://MELVENIX.One.Licensing.Thales.LicenceManager/Lang/{language}.axaml"))).Keys;
        // Except yields the English keys that the other dictionary lacks, so an empty result means
        // no translation is missing.
        Assert.Empty(Keys("en-GB").Except(Keys("es")));
        Assert.Empty(Keys("en-GB").Except(Keys("zh-CHS")));

        try
        {
            // Subscribe makes the command's observable run. The title, resource and view-model
            // text are checked right after it, without awaiting.
            viewModel.ChangeLanguageCommand.Execute("es").Subscribe();
            Assert.Equal("LmLanguage - Activación de licencia", window.Title);
            Assert.Equal("Activar", window.FindResource("Activate"));
            Assert.Equal("Mostrar archivo de registro", viewModel.LinkToLogsText);

            viewModel.ChangeLanguageCommand.Execute("zh-CHS").Subscribe();
            Assert.Equal("LmLanguage - 许可证激活", window.Title);
            Assert.Equal("zh-CHS", viewModel.CurrentLanguage);
        }
        finally
        {
            // The finally block switches back to English so later tests, which compare English
            // texts, are unaffected. The title check after it shows the switch back worked.
            viewModel.ChangeLanguageCommand.Execute("en-GB").Subscribe();
        }
        Assert.Equal("LmLanguage - Licence Activation", window.Title);
        window.Close();
    }

    /// <summary>
    /// This is Unset mode with both access-key and network-server activation allowed, the form used
    /// by the activation tests.
    /// </summary>
    private const string Activation =
        "<LicenceMode>Unset</LicenceMode><AllowActivationUsingAccessKey>true</AllowActivationUsingAccessKey><AllowActivationUsingNetworkServer>true</AllowActivationUsingNetworkServer>";

    [AvaloniaFact]
    public async Task AccessKeysOfEachKindAreRefusedByTheLicenceSourceAndShown()
    {
        environment.WriteProductConfiguration("LmKeys", Activation + Product);
        var desktop = await Start("--product", "LmKeys");
        var viewModel = await MainWindowOf(desktop);
        var suite = viewModel.ProductSuite;
        var page = Assert.IsType<ParallelActivationPage>(suite.CurrentPage);

        // The page's own check: an empty entry is not taken.
        var entryBox = page.FindControl<TextBox>("ActivationEntryTextBox")!;
        entryBox.Focus();
        entryBox.Text = "   ";
        // Enter goes to the focused, whitespace-only text box. Neither the suite's access keys nor
        // the configuration's entitlements gain an entry.
        desktop.MainWindow!.KeyPressQwerty(PhysicalKey.Enter, RawInputModifiers.None);
        Assert.Empty(suite.ConfiguredAccessKeys);
        Assert.Empty(suite.LicenseService.LicenseConfiguration!.Entitlements);

        // Sets the entry text, runs the add command and waits out the busy overlay. It returns the
        // configured entry holding that key, or null when the key was not kept.
        async Task<AccessKeyEntry?> Enter(string key)
        {
            suite.ActivationEntryText = key;
            await suite.AddActivationEntryCommand.Execute();
            await Until(() => !viewModel.IsBusyOverlayVisible);
            return suite.ConfiguredAccessKeys.SingleOrDefault(entry => entry.Key == key);
        }

        // A standalone key (a licence line): the licensing client refuses to install it outside
        // network mode, and the error is shown.
        var standaloneKey = "*N" + new string('7', 60) + " aggregate##AID=" + new string('1', 40);
        await Enter(standaloneKey);
        // The expected message holds the key between the failure text and the licensing client's
        // reason.
        Assert.Equal($"Failed to install licence line : {standaloneKey} - License mode is not network", viewModel.ErrorMessage);
        Assert.Equal(InformationBarStates.Error, viewModel.InformationBarState);

        // A cloud key: the cloud check finds no licence.
        var cloud = (await Enter(Convert.ToBase64String(Enumerable.Range(0, 96).Select(i => (byte)i).ToArray())))!;
        Assert.Equal("Cloud", cloud.KeyType);
        Assert.Equal("No cloud licence is available for the configured products", cloud.LicenceCheckStatus);
        Assert.Equal(cloud.LicenceCheckStatus, viewModel.InformationBarText);
        Assert.NotEqual(InformationBarStates.Success, viewModel.InformationBarState);

        // A lease key (entitlement ID): its synchronisation is refused and the entitlement service
        // does not know it, so it is removed again.
        var leaseKey = Guid.NewGuid().ToString();
        // The entry is gone from ConfiguredAccessKeys, the bar shows a warning rather than an
        // error, and the configuration's entitlement list no longer holds the key.
        Assert.Null(await Enter(leaseKey));
        Assert.StartsWith("The entitlement is no longer available", viewModel.InformationBarText);
        Assert.Equal(InformationBarStates.Warning, viewModel.InformationBarState);
        Assert.DoesNotContain(leaseKey, suite.LicenseService.LicenseConfiguration!.Entitlements);
        Assert.DoesNotContain(suite.Licences, licence => licence.IsAvailable || licence.IsAvailableViaLease);

        desktop.MainWindow.Close();
    }

    [AvaloniaFact]
    public async Task NetworkServerOnThisMachineIsTestedAndItsFeatureCheckRefused()
    {
        // A licence server port on this machine that accepts connections.
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            // Port 0 lets the system pick a free port. Reading it back after Start lets the
            // configuration file point at this listener.
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            environment.WriteProductConfiguration("LmServer", Activation + $"<LicenseNetworkServerPort>{port}</LicenseNetworkServerPort>" + Product);
            var desktop = await Start("--product", "LmServer");
            var viewModel = await MainWindowOf(desktop);
            var suite = viewModel.ProductSuite;

            suite.NetworkServerAddress = "localhost";
            // The listener accepts connections but never answers, so ping and connection tests
            // report OK while the licence check reports Failed.
            await suite.ActivateNetworkServerCommand.Execute();
            await Until(() => !viewModel.IsBusyOverlayVisible);

            var server = Assert.Single(suite.ConfiguredNetworkServers);
            Assert.Equal("localhost", server.Name);
            Assert.Equal("OK", server.PingStatus);
            Assert.Equal("OK", server.ConnectionTestStatus);
            Assert.Equal("Failed", server.LicenceCheckStatus);
            // The server is also saved in the configuration's network server list.
            Assert.Equal(["localhost"], suite.LicenseService.LicenseConfiguration!.NetworkServers);
            Assert.DoesNotContain(suite.Licences, licence => licence.IsAvailable);
            desktop.MainWindow!.Close();
        }
        finally
        {
            // Stopping the listener in finally releases the port even when an assert fails.
            listener.Stop();
        }
    }

    [AvaloniaFact]
    public async Task SettingsAreSavedAndKeptAfterARestartAndLogAnalysisHighlightsFeatures()
    {
        environment.WriteProductConfiguration("LmSettings", "<LicenceMode>Network</LicenceMode>" + Product);
        // The logs folder inside the test folder holds both the chosen log file and the file
        // analysed later.
        var logFolder = Directory.CreateDirectory(Path.Combine(environment.Folder, "logs")).FullName;
        var logFile = Path.Combine(logFolder, "licence.log");

        var desktop = await Start("--product", "LmSettings");
        var suite = (await MainWindowOf(desktop)).ProductSuite;
        await suite.DisplaySettingsCommand.Execute();
        Assert.IsType<SettingsPage>(suite.CurrentPage);
        Assert.Equal("Debug (includes information, warnings and errors)", suite.Settings.LogLevels[0].Text);
        // This checks that English texts are in use and that the argument K1 is placed into the
        // translated text.
        Assert.Equal("Entitlement K1 was not found", TranslationManager.Translate("EntitlementNotFound", "K1"));
        suite.Settings.LoggingEnabled = true;
        suite.Settings.LogFilePath = logFile;
        suite.Settings.LogLevel = suite.Settings.LogLevels.Single(level => level.Value == "Warning");
        suite.Settings.DisablePingCheck = true;
        // OK saves the settings and returns to ParallelActivationPage. The saved file is then read
        // from LicenceManagerConfiguration followed by the product name.
        await suite.Settings.OKCommand.Execute();
        Assert.IsType<ParallelActivationPage>(suite.CurrentPage);
        desktop.MainWindow!.Close();

        var saved = File.ReadAllText(Path.Combine(environment.Folder, "LicenceManagerConfigurationLmSettings.xml"));
        Assert.Contains("<LoggingEnabled>True</LoggingEnabled>", saved);
        Assert.Contains($"<LicenseLogPath>{logFile}</LicenseLogPath>", saved);
        Assert.Contains("<LicenseLogLevel>Warning</LicenseLogLevel>", saved);

        // After a restart the settings page shows what was saved.
        desktop = await Start("--product", "LmSettings");
        // A second start on the same product reads the file written above.
        suite = (await MainWindowOf(desktop)).ProductSuite;
        await suite.DisplaySettingsCommand.Execute();
        var settings = suite.Settings;
        Assert.True(settings.LoggingEnabled);
        Assert.Equal(logFile, settings.LogFilePath);
        Assert.Equal("Warning", settings.LogLevel.Value);
        Assert.True(settings.DisablePingCheck);

        // Log analysis over the log folder highlights the features, registration tokens and expiries.
        File.WriteAllLines(Path.Combine(logFolder, "LicenceComponentLogs-20260101.log"),
        [
            "2026-01-01 10:00:00 [INF] Licence manager started",
            "2026-01-01 10:00:01 [ERR] Checking feature 'SCORE_FLS' failed: Feature not found",
            "2026-01-01 10:00:02 [WRN] Registration token stored, licence expired on 2025-12-31"
        ]);
        // Start's handler was removed when it returned, so this one records the log analysis
        // dialog until the test ends.
        using var _ = Window.WindowOpenedEvent.AddClassHandler<Window>((window, _) => opened.Add(window));
        // The command is started with Subscribe rather than awaited, and the test then polls for
        // the dialog window.
        settings.AnalyzeLogsCommand.Execute().Subscribe();
        await Until(() => opened.OfType<LogAnalysisDialog>().Any());
        var dialog = opened.OfType<LogAnalysisDialog>().Single();
        var analysis = (LogAnalysisDialogViewModel)dialog.DataContext!;
        // Both conditions are needed: the report must have text and loading must have ended before
        // it is read.
        await Until(() => !analysis.IsLoading && analysis.Report.Length > 0);

        Assert.DoesNotContain("Licence manager started", analysis.Report);
        var report = dialog.FindControl<SelectableTextBlock>("ReportTextBlock")!;
        // Bold runs in the report's inlines are the highlights, in report order. They are the
        // feature from the error line, then the token phrase and the expiry word from the warning
        // line.
        var bold = report.Inlines!.OfType<Avalonia.Controls.Documents.Run>()
            .Where(run => run.FontWeight == Avalonia.Media.FontWeight.Bold).Select(run => run.Text).ToList();
        Assert.Equal(["SCORE_FLS", "Registration token", "expired"], bold);
        dialog.Close();
        desktop.MainWindow!.Close();
    }

    [Fact]
    public void KeyKindIsTakenFromTheKeysForm()
    {
        // 72 bytes encode to exactly 96 Base64 characters with no padding, as the next assert
        // confirms. Its first 88 characters are still valid Base64.
        var base64 = Convert.ToBase64String(new byte[72]);
        Assert.Equal(96, base64.Length);
        Assert.Equal(LicenseMode.Lease, ProductSuiteViewModel.GetLicenceModeFromKey(Guid.NewGuid().ToString()));
        Assert.Equal(LicenseMode.Cloud, ProductSuiteViewModel.GetLicenceModeFromKey(base64));
        // A licence line is a star-prefixed code followed by the aggregate and AID parts.
        Assert.Equal(LicenseMode.AccessKey, ProductSuiteViewModel.GetLicenceModeFromKey("*N" + new string('7', 60) + " aggregate##AID=" + new string('1', 40)));
        // Base64 of 90 characters or fewer is no cloud key.
        Assert.Equal(LicenseMode.Unknown, ProductSuiteViewModel.GetLicenceModeFromKey(base64[..88]));
        // A host name and an empty string fit none of the key forms.
        Assert.Equal(LicenseMode.Unknown, ProductSuiteViewModel.GetLicenceModeFromKey("licence-server.local"));
        Assert.Equal(LicenseMode.Unknown, ProductSuiteViewModel.GetLicenceModeFromKey(""));
    }
}
