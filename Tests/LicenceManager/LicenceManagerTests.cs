using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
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

    /// <summary>The windows the program opened (the lifetime tracks windows only once started).</summary>
    private readonly List<Window> opened = [];

    private async Task<ClassicDesktopStyleApplicationLifetime> Start(params string[] args)
    {
        using var _ = Window.WindowOpenedEvent.AddClassHandler<Window>((window, _) => opened.Add(window));
        AppArguments.Product = AppArguments.Language = AppArguments.ErrorMessage = string.Empty;
        AppArguments.AdminMode = AppArguments.SkipLangBar = AppArguments.LocalDirectoriesOnly = false;
        Program.ParseArguments(args);
        // The session's App holds the resources; a second App instance runs the start-up under a desktop lifetime.
        var desktop = new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown };
        new App { ApplicationLifetime = desktop }.OnFrameworkInitializationCompleted();
        await Until(() => opened.Count > 0);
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

    [AvaloniaFact]
    public async Task TwoConfigurationFilesShowTheSuiteSelectionFirst()
    {
        environment.WriteProductConfiguration("LmSuiteA", "<LicenceMode>Network</LicenceMode>" + Product);
        environment.WriteProductConfiguration("LmSuiteB", "<LicenceMode>Network</LicenceMode>" + Product);

        var desktop = await Start();
        var selection = Assert.IsType<ProductSuiteSelectionWindow>(Assert.Single(opened));
        Assert.Null(desktop.MainWindow);
        Assert.Contains("LmSuiteA", selection.AvailableProductSuites);
        Assert.Contains("LmSuiteB", selection.AvailableProductSuites);

        selection.SelectedProductSuite = "LmSuiteB";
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

        try
        {
            viewModel.ChangeLanguageCommand.Execute("es").Subscribe();
            Assert.Equal("LmLanguage - Activación de licencia", window.Title);
            Assert.Equal("Activar", window.FindResource("Activate"));

            viewModel.ChangeLanguageCommand.Execute("zh-CHS").Subscribe();
            Assert.Equal("LmLanguage - 许可证激活", window.Title);
            Assert.Equal("zh-CHS", viewModel.CurrentLanguage);
        }
        finally
        {
            viewModel.ChangeLanguageCommand.Execute("en-GB").Subscribe();
        }
        Assert.Equal("LmLanguage - Licence Activation", window.Title);
        window.Close();
    }
}
