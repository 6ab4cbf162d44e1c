/*
 * Holds the window-wide state and raises change notifications by hand: setters and methods write
 * private fields, then raise every property computed from them. The information bar's text,
 * colours, icon and link flags change together through SetInformationBar, which the ErrorMessage
 * setter also calls. The busy overlay goes through ShowBusyOverlay, any number of
 * UpdateBusyOverlayDetail calls, then HideBusyOverlay. Initialisation reads the product suite's
 * configuration and continues only when one was found.
 */
using System.Reactive;
using Avalonia.Media;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using ReactiveUI;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

/// <summary>
/// The main window's view model: the product suite being licensed, the language bar, the
/// information bar, the busy overlay and the window zoom.
/// </summary>
public class MainViewModel : ViewModelBase
{
    private const double ZoomStep = 0.1;
    private string _errorMessage = "";
    private string _informationBarText = "";
    private InformationBarStates _informationBarState = InformationBarStates.Information;
    private bool _displayLicenseSupport;
    private bool _displayLinkToLogs;
    private bool _isBusyOverlayVisible;
    private string _busyOverlayTitle = "";
    private string _busyOverlayDetail = "";
    private double _windowScaleFactor = 1.0;

    /// <summary>
    /// The suite view model receives this instance, so it can set the information bar and error
    /// message.
    /// </summary>
    public MainViewModel(string productSuite, bool localDirectoriesOnly, bool allowResetAndReturn)
    {
        ProductSuite = new ProductSuiteViewModel(this, productSuite, localDirectoriesOnly, allowResetAndReturn);
        ChangeLanguageCommand = ReactiveCommand.Create<string>(ChangeLanguage);
        OpenLinkToLogsCommand = ReactiveCommand.Create(OpenLinkToLogs);
    }

    public ProductSuiteViewModel ProductSuite { get; }

    public ReactiveCommand<string, Unit> ChangeLanguageCommand { get; }
    public ReactiveCommand<Unit, Unit> OpenLicenseSupportCommand => ProductSuite.OpenLicenseSupportCommand;
    public ReactiveCommand<Unit, Unit> OpenLinkToLogsCommand { get; }

    public bool DisplayLanguageSupport { get; set; } = true;
    public string CurrentLanguage => TranslationManager.Language;
    public string WindowTitle => ProductSuite.Name + " - " + TranslationManager.Translate("LicenceActivation");
    public string LicenceActivationText => TranslationManager.Translate("LicenceActivation");
    public string ApplicationVersion => typeof(MainViewModel).Assembly.GetName().Version?.ToString(3) ?? "";
    // Placeholders: a plain brand-coloured banner and the default product icon.
    public IImage ProductBackgroundImage { get; } = LoadAsset("ProductBackground.png");
    public IImage ProductImagePath { get; } = LoadAsset("MELVENIX32.png");
    public bool IsRunningAgainstDevSentinel { get; set; }
    public string MyMelvenixSoftwareLicenseSupportUrl { get; set; } = "";

    /// <summary>
    /// A critical error hides the page and leaves the message in the information bar.
    /// </summary>
    public bool IsCriticalError { get; private set; }

    /// <summary>
    /// Setting a message shows it in the information bar as an error; clearing it does not reset the bar.
    /// </summary>
    public string ErrorMessage
    {
        get => _errorMessage;
        set
        {
            // Null is stored as an empty string, so the getter never returns null.
            _errorMessage = value ?? "";
            OnPropertyChanged(nameof(ErrorMessage));
            if (!string.IsNullOrEmpty(_errorMessage))
            {
                // Errors are shown with both the licence support link and the log link enabled.
                SetInformationBar(_errorMessage, InformationBarStates.Error, true, true);
            }
        }
    }

    public string InformationBarText => _informationBarText;
    public InformationBarStates InformationBarState => _informationBarState;
    /// <summary>
    /// The support link stays hidden while no support URL is set, whatever the bar asked for.
    /// </summary>
    public bool DisplayLicenseSupport => _displayLicenseSupport && !string.IsNullOrEmpty(MyMelvenixSoftwareLicenseSupportUrl);
    public bool DisplayLinkToLogs => _displayLinkToLogs;
    public string LinkToLogsText => TranslationManager.Translate("LinkToLogs");

    /// <summary>
    /// In the error state a new brush is built from the colour on each read; the other states use
    /// named brushes.
    /// </summary>
    public IBrush InformationBarColor => _informationBarState switch
    {
        InformationBarStates.Success => OneDesignHelper.AvaloniaColors.LightLandGreenBrush,
        InformationBarStates.Warning => OneDesignHelper.AvaloniaColors.LightYellowBrush,
        InformationBarStates.Error => new SolidColorBrush(OneDesignHelper.AvaloniaColors.Pink),
        _ => OneDesignHelper.AvaloniaColors.SkyBlueBrush
    };

    public IBrush InformationBarDarkerColor => _informationBarState switch
    {
        InformationBarStates.Success => OneDesignHelper.AvaloniaColors.OKBrush,
        InformationBarStates.Warning => OneDesignHelper.AvaloniaColors.WarningBrush,
        InformationBarStates.Error => OneDesignHelper.AvaloniaColors.ErrorBrush,
        _ => OneDesignHelper.AvaloniaColors.DigitalBlueBrush
    };

    /// <summary>
    /// Warning and error share one icon and differ only by colour.
    /// </summary>
    public Geometry InformationBarIcon => _informationBarState switch
    {
        InformationBarStates.Success => IconPaths.CheckmarkIconPath,
        InformationBarStates.Warning or InformationBarStates.Error => IconPaths.WarningIconPath,
        _ => IconPaths.InfoIconPath
    };

    public void SetInformationBar(string text, InformationBarStates state, bool displayLicenseSupport = false, bool displayLinkToLogs = false)
    {
        _informationBarText = text;
        _informationBarState = state;
        _displayLicenseSupport = displayLicenseSupport;
        _displayLinkToLogs = displayLinkToLogs;
        // All seven properties that read the four fields are raised, so bindings re-read text,
        // colours, icon and links together.
        foreach (var name in new[] { nameof(InformationBarText), nameof(InformationBarState), nameof(InformationBarColor), nameof(InformationBarDarkerColor), nameof(InformationBarIcon), nameof(DisplayLicenseSupport), nameof(DisplayLinkToLogs) })
        {
            OnPropertyChanged(name);
        }
    }

    public bool IsBusyOverlayVisible => _isBusyOverlayVisible;
    public string BusyOverlayTitle => _busyOverlayTitle;
    public string BusyOverlayDetail => _busyOverlayDetail;

    /// <summary>
    /// Clears any detail left from the previous run, so a new overlay starts with just its title.
    /// </summary>
    public void ShowBusyOverlay(string title)
    {
        _busyOverlayTitle = title;
        _busyOverlayDetail = "";
        _isBusyOverlayVisible = true;
        OnPropertyChanged(nameof(BusyOverlayTitle));
        OnPropertyChanged(nameof(BusyOverlayDetail));
        OnPropertyChanged(nameof(IsBusyOverlayVisible));
    }

    public void UpdateBusyOverlayDetail(string detail)
    {
        _busyOverlayDetail = detail;
        OnPropertyChanged(nameof(BusyOverlayDetail));
    }

    public void HideBusyOverlay()
    {
        // Title and detail stay as they were; the next ShowBusyOverlay replaces them.
        _isBusyOverlayVisible = false;
        OnPropertyChanged(nameof(IsBusyOverlayVisible));
    }

    public double WindowScaleFactor
    {
        get => _windowScaleFactor;
        private set
        {
            // Rounding to one decimal removes floating drift: 1.1 + 0.1 is 1.2000000000000002 and
            // is stored as 1.2. The clamp holds the value between 0.5 and 2.0, so ZoomIn at 2.0
            // leaves 2.0.
            _windowScaleFactor = Math.Clamp(Math.Round(value, 1), 0.5, 2.0);
            OnPropertyChanged(nameof(WindowScaleFactor));
        }
    }

    public void ZoomIn() => WindowScaleFactor += ZoomStep;
    public void ZoomOut() => WindowScaleFactor -= ZoomStep;
    public void ResetZoom() => WindowScaleFactor = 1.0;

    /// <summary>
    /// Loads the language's texts and re-reads every translated string of the window and the page.
    /// </summary>
    public void ChangeLanguage(string language)
    {
        // The suite switches language first, so the notifications that follow read the new texts.
        ProductSuite.ChangeLanguage(language);
        RaisePropertyChangedForAllProperties();
    }

    /// <summary>
    /// Reads the product suite's configuration file and shows the page of its licence mode.
    /// </summary>
    public async Task InitialiseLicenceManager(bool localDirectoriesOnly, bool languageSupport)
    {
        DisplayLanguageSupport = languageSupport;
        OnPropertyChanged(nameof(DisplayLanguageSupport));
        await ProductSuite.InitialiseLicenceConfiguration(localDirectoriesOnly);
        // Having no configuration after loading counts as critical, and the suite's own start is
        // then skipped.
        IsCriticalError = ProductSuite.LicenseService.LicenseConfiguration == null;
        OnPropertyChanged(nameof(IsCriticalError));
        // The title is re-read once the configuration has been loaded.
        OnPropertyChanged(nameof(WindowTitle));
        if (!IsCriticalError)
        {
            await ProductSuite.InitialiseLicenceManager();
        }
    }

    /// <summary>
    /// The product suites that have a configuration file (LicenceManagerConfiguration&lt;suite&gt;.xml)
    /// in the configuration directories 041 searches; the global one is skipped for local directories only.
    /// </summary>
    public static List<string> GetAvailableProductSuites(bool localDirectoriesOnly)
    {
        var (global, local, licenseManager) = LicenseConfiguration.GetConfigDirectories();
        var directories = localDirectoriesOnly ? new[] { local, licenseManager } : new[] { global, local, licenseManager };
        // The file prefix is the format up to its first brace. For "Prefix{0}.xml" the prefix is
        // "Prefix", the search pattern is "Prefix*.xml", and "PrefixAlpha.xml" yields "Alpha".
        var prefix = CommonConstants.ConfigurationFileNameFormat[..CommonConstants.ConfigurationFileNameFormat.IndexOf('{')];
        // Missing directories are skipped. A file named only the prefix yields an empty name and
        // is dropped. A suite found in several directories is listed once, with the spelling of
        // its first find.
        return directories.Where(Directory.Exists)
            .SelectMany(directory => Directory.GetFiles(directory, string.Format(CommonConstants.ConfigurationFileNameFormat, "*")))
            .Select(file => Path.GetFileNameWithoutExtension(file)[prefix.Length..])
            .Where(product => product.Length > 0)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Opens an asset embedded in the application assembly through an avares URI and decodes it as
    /// a bitmap.
    /// </summary>
    private static IImage LoadAsset(string name) =>
        new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri($"avares://MELVENIX.One.Licensing.Thales.LicenceManager/Assets/{name}")));

    private void OpenLinkToLogs()
    {
        // With no configuration the path is empty, so no folder results and nothing opens.
        var logFile = StringUtils.ExpandHomeDirectory(ProductSuite.LicenseService.LicenseConfiguration?.LogFilePath ?? "");
        var folder = Path.GetDirectoryName(logFile);
        if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
        {
            // Shell execution lets the platform open the folder in its file browser.
            Process.Start(new ProcessStartInfo { FileName = folder, UseShellExecute = true });
        }
    }
}
