using Avalonia;
using Avalonia.ReactiveUI;

namespace MELVENIX.One.Licensing.Thales.LicenseManager;

/// <summary>
/// The licence manager's start: reads the switches that LicenseConfiguration.InvokeLicenseManager
/// passes into AppArguments and starts the desktop application.
/// </summary>
public static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        ParseArguments(args);
        return BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UsePlatformDetect().LogToTrace().UseReactiveUI();

    /// <summary>
    /// Switches are matched without regard to case; a switch that takes a value reads the next
    /// argument. Unknown arguments are ignored.
    /// </summary>
    public static void ParseArguments(string[] args)
    {
        for (var i = 0; i < args.Length; i++)
        {
            string Value() => i + 1 < args.Length ? args[++i].Trim('"') : string.Empty;

            switch (args[i].ToLowerInvariant())
            {
                case "--product": AppArguments.Product = Value(); break;
                case "--applicationpath": AppArguments.ApplicationPath = Value(); break;
                case "--language": AppArguments.Language = Value(); break;
                case "--errormessage": AppArguments.ErrorMessage = Value(); break;
                case "--versionsla": AppArguments.VersionSLA = Value(); break;
                case "--versionlabel": AppArguments.VersionLabel = Value(); break;
                case "--addkey": AppArguments.AddKey = Value(); break;
                case "--description": AppArguments.Description = Value(); break;
                case "--activate": AppArguments.Activate = Value(); break;
                case "--port": AppArguments.Port = int.TryParse(Value(), out var port) ? port : null; break;
                case "--adminmode": AppArguments.AdminMode = true; break;
                case "--skiplangbar": AppArguments.SkipLangBar = true; break;
                case "--defaultscppath": AppArguments.DefaultScpPath = true; break;
                case "--localdirectoriesonly": AppArguments.LocalDirectoriesOnly = true; break;
            }
        }
    }
}
