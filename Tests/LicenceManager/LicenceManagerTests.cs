using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.ReactiveUI;
using MELVENIX.One.Licensing.Thales.LicenseManager;
using MELVENIX.One.Licensing.Thales.LicenseManager.Pages;
using MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;
using MELVENIX.One.Licensing.Thales.LicenseManager.Views;
using Tests.Licensing;

[assembly: AvaloniaTestApplication(typeof(Tests.LicenceManager.LicenceManagerTestApp))]

namespace Tests.LicenceManager;

/// <summary>The licence manager's App on Avalonia's headless platform.</summary>
public static class LicenceManagerTestApp
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions()).UseReactiveUI();
}

/// <summary>
/// The licence manager started as Program.Main starts it (its switches, then App's start-up under a
/// desktop lifetime), with product configuration files in the licensing test folder. The licence
/// source is the refusing Sentinel stand-in.
/// </summary>
[Collection("Licensing")]
public class LicenceManagerTests(LicensingEnvironment environment)
{
    private const string Product =
        "<Product index=\"0\"><Name>Core</Name><DisplayName>Core</DisplayName><FeatureNames>SCORE</FeatureNames></Product>";

    private static async Task<ClassicDesktopStyleApplicationLifetime> Start(params string[] args)
    {
        AppArguments.Product = AppArguments.Language = AppArguments.ErrorMessage = string.Empty;
        AppArguments.AdminMode = AppArguments.SkipLangBar = AppArguments.LocalDirectoriesOnly = false;
        Program.ParseArguments(args);
        // The session's App holds the resources; a second App instance runs the start-up under a desktop lifetime.
        var desktop = new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown };
        new App { ApplicationLifetime = desktop }.OnFrameworkInitializationCompleted();
        await Until(() => desktop.MainWindow != null || desktop.Windows.Count > 0);
        return desktop;
    }

    private static async Task<MainViewModel> MainWindowOf(ClassicDesktopStyleApplicationLifetime desktop)
    {
        await Until(() => desktop.MainWindow?.DataContext is MainViewModel { ProductSuite.CurrentPage: not LoadingPage });
        var viewModel = (MainViewModel)desktop.MainWindow!.DataContext!;
        await Until(() => !viewModel.IsBusyOverlayVisible);
        return viewModel;
    }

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
}
