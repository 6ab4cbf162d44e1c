/*
 * Gates named application features behind license checks: CheckLicense looks up the license
 * features mapped to a name and tries each in order through HasLicenseFeature until one succeeds.
 * HasLicenseFeature asks a lazily created, shared LicenseService whether a feature is available
 * for the executing assembly's last-write time and, if so, logs in and keeps the session.
 * CheckInLicense later logs out the kept sessions. All state is static, so the service and
 * sessions are shared by every caller in the process.
 */
using MELVENIX.One.Licensing.Thales;
using MELVENIX.One.Licensing.Thales.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace MELVENIX.Sesam.Core.Entitlement
{
    public class EntitlementCheck
    {
        private const String AppName = "Sesam Core";
        private const String Product = "Sesam";
        /// <summary>
        /// Serializes CheckLicense so lazy service creation and additions to the session list from
        /// its callers do not interleave.
        /// </summary>
        private static Object lockObject = new Object();
        /// <summary>
        /// Filled by HasLicenseFeature for each available feature and walked by CheckInLicense.
        /// </summary>
        private static List<com.sntl.licensing.LoginSession> _loginSessions = new List<com.sntl.licensing.LoginSession>();

        // Maps a feature name to the license features that grant access to it.
        private static readonly Dictionary<String, List<String>> _featureMap = new Dictionary<String, List<String>>
        {
            { "MELVENIX-RP-C203", new List<String>{ "SCORE", "SCORE_FLS"} },
            { "MELVENIX-RP-C201", new List<String> {"SCORE_ULS" } },
            { "Reconstruction", new List<String> { "SCORE_RECONSTRUCT" } },
            { "FrameCodeCheck", new List<String>() { "FRAMEWORK", "FRAMEWORK__API", "FRAMEWORK__EURO", "FRAMEWORK__GRPH", "FRAMEWORK__LRFD", "FRAMEWORK__NPD", "GENIE__CCBM" } },
        };

        /// <summary>
        /// Check if the user has a license for any of the license features mapped to the specified feature name.
        /// Throws a LicenseException if none of the mapped license features is available.
        /// </summary>
        public static void CheckLicense(String featureName, out String message)
        {
            lock (lockObject)
            {
                message = String.Empty;

                // A name missing from the map returns without any check or exception, leaving
                // message empty.
                if (_featureMap.ContainsKey(featureName))
                {
                    foreach (String fl in _featureMap[featureName])
                    {
                        // Check licence availability
                        if (HasLicenseFeature(fl, out message))
                        {
                            return; // Return if at least one feature check succeed.
                        }
                    }

                    // Reached only when every mapped feature failed, so message holds the last
                    // tried feature's details; an empty list would throw with an empty message.
                    throw new LicenseException(message);
                }
            }
        }

        public static void CheckInLicense()
        {
            try
            {
                foreach (com.sntl.licensing.LoginSession loginSession in _loginSessions)
                {
                    // Logout failures are swallowed, but the first one ends the loop, so later
                    // sessions in the list are not logged out.
                    loginSession?.logout();
                }
            }
            catch (Exception) { }
        }

        private static LicenseService licenseService = null;

        private static LicenseService ConfigureLicenseService()
        {
            if (licenseService == null)
            {
                licenseService = new LicenseService();
                licenseService.ConfigureLicenseModeFromConfigurationFile(Product, false);
            }

            return licenseService;
        }

        private static Boolean HasLicenseFeature(String featureName, out String message)
        {
            try
            {
                message = String.Empty;

                // The assembly file's write time is passed as the build date to both the
                // availability check and the login.
                DateTime sesamCoreDllDate = File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location);

                // Configure license service
                var licenseService = ConfigureLicenseService();

                (LicenseCheckResult licenseCheckResult, FeatureInfo info) = licenseService.CheckForLicenseAvailability(featureName, sesamCoreDllDate);

                if (licenseCheckResult == LicenseCheckResult.Available)
                {
                    _loginSessions.Add(licenseService.LogIn(featureName, sesamCoreDllDate));
                    message = "License check successful.";
                }

                LicenseMode licenseMode = info.LicenseType;
                LicensingErrorCode errCode = info.ErrorStatusCode;
                String errMessage = info.ErrorStatusMessage;
                int daysLeft = DaysLeft(info);

                // Appended whether or not the check passed, so the caller always sees type, code
                // and days left; on success it follows the success text.
                message += $"License info: '{featureName}' | Type: '{licenseMode}' | Result: '{licenseCheckResult}' | Code: '{errCode}' | Message: '{errMessage}' | Days Left: '{daysLeft}'";

                return licenseCheckResult == LicenseCheckResult.Available;
            }
            catch (LicensingException licEx)
            {
                // Only LicensingException is caught here; any other exception propagates out of
                // CheckLicense to its caller.
                message = $"License Exception for '{Product}/{featureName}': '{licEx.Message}' | Code: '{licEx.ErrorCode}'";
                return false;
            }
        }

        /// <summary>
        /// Whole days until lease expiry, truncated and clamped at zero: 2.5 days left gives 2, an
        /// expired lease gives 0.
        /// </summary>
        private static int DaysLeft(FeatureInfo featureInfo)
        {
            var diff = featureInfo.LeaseExpirationDate.Subtract(DateTime.Now);
            var days = diff.Days;
            if (days < 0) days = 0;
            return days;
        }
    }
}
