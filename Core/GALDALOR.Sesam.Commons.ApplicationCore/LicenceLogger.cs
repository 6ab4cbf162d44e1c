using System.Diagnostics;

namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// Provides a console and optionally a file logger for the license library.
/// </summary>
public static class LicenceLogger
{
    /// <summary>
    /// Writes the error.
    /// </summary>
    /// <param name="licenceExceptionMessage">The licence exception message.</param>
    /// <param name="productFolderName">The code name.</param>
    /// <param name="defaultWorkspaceFolder">Default workspace folder.</param>
    /// <param name="forceConsoleOutput">Enables console output.</param>
    public static void WriteError(string licenceExceptionMessage, string productFolderName, string defaultWorkspaceFolder, bool forceConsoleOutput = false)
    {
        if (forceConsoleOutput)
        {
            Console.WriteLine("***** LICENSE PROBLEMS ENCOUNTERED: *****");
            Console.WriteLine(licenceExceptionMessage);
        }

        try
        {
            var monthName = DateTime.Now.ToString("MMM");
            // One log file per product and month, such as "APP_Mar2024.MLG"; the month name
            // follows the current culture.
            var fileName = $"{productFolderName}_{monthName}{DateTime.Now.Year}.MLG";
            // Opened for appending so repeated problems collect in the same monthly file.
            var sw = new StreamWriter(Path.Combine(defaultWorkspaceFolder, fileName), true);
            using (sw)
            {
                sw.WriteLine(Environment.NewLine);
                sw.WriteLine("***** LICENSE PROBLEMS ENCOUNTERED: *****");
                sw.WriteLine(DateTime.Now.ToString("dddd, dd MMMM yyyy"));
                sw.WriteLine(Environment.NewLine);
                sw.Write(licenceExceptionMessage);
                sw.WriteLine("*****************************************");
                sw.WriteLine(Environment.NewLine);
            }
        }
        catch (Exception e)
        {
            Trace.WriteLine("Failed to write license log to file:");
            Trace.WriteLine(e.Message);
        }
    }
}
