/*
 * Finds the Sestra executable through the Application Version Manager. The default registered
 * application is checked first; if that gives nothing, the manager is initialized for Azure Batch
 * and searched again. Null is returned when no acceptable version is found.
 */
using MELVENIX.ApplicationVersionManager.Core;
using OBBEBEX.ApplicationVersionManager.AzureBatch;
using System;

namespace MELVENIX.Sesam.Core.CLI.Commands
{
    public static class SestraLocator
    {
        private const string MinimumRequiredSestraVersion = "11.2.0";
        public const string MinimumRequiredSestraVersionSesamFormatted = "11.2-00";

        public static string GetSestraPath()
        {
            return GetSestraPathCore() ?? GetSestraPathAzureBatch();
        }

        private static string GetSestraPathCore()
        {
            var appVerSearcher = AppVersionServiceLocator.Default.AppVersionSearcher;
            var application = appVerSearcher.GetDefaultApplication("Sestra");
            if (application != null)
            {
                // A version such as 11.2-00 becomes 11.2.00, which Version parses as 11.2.0.
                var version = application.VersionNumber.Replace("-", ".");
                if (string.IsNullOrEmpty(version)) throw new Exception("Could not find Sestra application in Application Version Manager.");
                var sestraVersionNumber = new Version(version);
                if (sestraVersionNumber <= new Version("1.0.0.0") || sestraVersionNumber >= new Version(MinimumRequiredSestraVersion))
                {
                    return appVerSearcher.GetExecutablePath("Sestra");
                }
            }

            return null;
        }

        private static string GetSestraPathAzureBatch()
        {
            try
            {
                InitializeAVM.Init();
            }
            catch (Exception)
            {
                // Any initialization error is replaced by this exception, dropping the original.
                throw new ArgumentException("InitializeAVM.Init() failed.");
            }

            return GetSestraPathCore();
        }
    }
}
