/*
 * Finds the prepost executable path, using an empty string if the lookup throws, and passes it to
 * the native SestraMain, whose return value becomes the exit code.
 */
using MELVENIX.Sesam.Sestra;
using System;
using System.Runtime.InteropServices;

class Sestra
{
    [DllImport("Sestra.dll")]
    private static extern int SestraMain(string prepostPath);
    public static int Main()
    {
        string prepostPath;
        try
        {
            prepostPath = PrepostLocator.GetPathToPrepost();
        }
        catch (Exception)
        {
            // An empty string is also what the locator returns when no application is found, so
            // the native code receives the same value for both failures.
            prepostPath = "";
        }
        return SestraMain(prepostPath);
    }
}
