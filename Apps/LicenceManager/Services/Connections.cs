/*
 * Opens a URL or other target through the operating system shell. A null target returns at once,
 * and any launch exception is swallowed, so callers never learn of failures.
 */
using System;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Services
{
    public class Connections
    {
        public static void OpenWebPage(string? url)
        {
            try
            {
                if (url == null)
                    return;
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url)
                {
                    UseShellExecute = true,
                    Verb = "open"
                });
            }
            catch (System.Exception) { }
        }
    }
}
