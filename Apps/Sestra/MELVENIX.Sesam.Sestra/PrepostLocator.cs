using MELVENIX.ApplicationVersionManager.Core;
using System;
using System.IO;

namespace MELVENIX.Sesam.Sestra;

internal class PrepostLocator
{
    public static string GetPathToPrepost()
    {
        // default app searcher will print stuff in console, which should be interpreted as an error.
        // thus we redirect std out and std err and restore them only if an application is found
        // error outputs are sent to /dev/null
        using var errorStream = new StreamWriter(Stream.Null);
        // The original writers are kept so they can be put back later.
        var console_Out = Console.Out;
        var console_Error = Console.Error;
        // Both console streams share one null writer, which is disposed when this method returns.
        Console.SetError(errorStream);
        Console.SetOut(errorStream);

        // Application versions are loaded (from the version file) here, before the searcher is taken from the locator.
        AppVersionServiceLocator.Default.Reload();
        var appVersionSearcher = AppVersionServiceLocator.Default.AppVersionSearcher;

        var applicationNameToSearchFor = "prepost";
        var app = appVersionSearcher.GetDefaultApplication(applicationNameToSearchFor);
        if (app == null)
        {
            return "";
        }
        // reset output
        Console.SetOut(console_Out);
        Console.SetError(console_Error);
        // The engine receives this executable path unchanged.
        return app.ExeFilePath;
    }
}
