using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GALDALOR.Sesam.Commons.Workbench.UI.Shell;
using OBBEBEX.Commons.CrashReporting.Wpf;

namespace MELVENIX.Sesam.Workbench;

/// <summary>
/// The workbench application: registers the services, runs the bootstrapper (which opens the shell window),
/// then the startup (command line, licence lease, startup action); exiting releases what it leased.
/// </summary>
public class App : Application
{
    private readonly WorkbenchBootstrapper bootstrapper = new();

    [STAThread]
    public static int Main() => new App().Run();

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        DispatcherUnhandledException += UnhandledExceptionHandler.Handle;
        AddResources();
        bootstrapper.AddServices(container => container.AddServices());
        bootstrapper.Run();
        bootstrapper.RunStartup();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        bootstrapper.Exit();
        base.OnExit(e);
    }

    /// <summary>The application-wide styles the views look up by key.</summary>
    private void AddResources()
    {
        Resources.Add("EdgEditingTextBoxStyle", new Style(typeof(TextBox)) { Setters = { new Setter(Control.PaddingProperty, new Thickness(0)) } });
        Resources.Add("contextMenuItemStyle", new Style(typeof(MenuItem))
        {
            Setters =
            {
                new Setter(HeaderedItemsControl.HeaderProperty, new Binding("Header")),
                new Setter(MenuItem.CommandProperty, new Binding("Command")),
                new Setter(MenuItem.CommandParameterProperty, new Binding("CommandParameter")),
                new Setter(MenuItem.IconProperty, new Binding("Icon")),
                new Setter(ItemsControl.ItemsSourceProperty, new Binding("Items")),
            }
        });
    }
}
