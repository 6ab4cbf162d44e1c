using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using com.sntl.licensing;
using MELVENIX.One.Licensing.Thales;
using MELVENIX.One.Licensing.Thales.Enums;
using LicensingException = MELVENIX.One.Licensing.Thales.LicensingException;

namespace MELVENIX.Sesam.Wind.Entitlement
{
    /// <summary>
    /// This class provides methods for checking Sesam licenses using the Thales Licensing API. 
    /// The goal is to ensure that the application can verify if a valid license is available 
    /// for the specified Sesam product before allowing access to certain features or functionalities.
    /// </summary>
    public static class EntitlementCheck
    {
        private const string Product = "Sesam";
        private const string FeatureName = "WIND";
        public static string? LicenceSupportPageUrl = null;


        /// <summary>
        /// Number of years to accept a lease expiration date that is considered perpetual access.
        /// For example, if this is set to 101, then a lease expiration date that is more than 101 years from 
        /// the current date will be considered as perpetual access.        
        /// </summary>
        public static readonly int NumberOfYearsFromWhereTheLicenceIsExpectedToBePerpetual = 101;

        private static readonly Dictionary<string, (bool Success, string Message, long NumberOfDaysLicenceIsValid, LoginSession? Session)> LicenseCache = new();
        private static readonly SemaphoreSlim LockObject = new(1, 1);
        private const string DummyFeature = "ACTIVATION_VALIDATION";
        private const string ApplicationName = "Sesam Wind Manager";
        
        /// <summary>
        /// The support URL is filled from the service only if nothing was assigned to the public
        /// field before first use. A value set earlier by the host is kept.
        /// </summary>
        private static readonly Lazy<LicenseService> LicensingServiceInstance = new(() =>
        {
            var service = new LicenseService();
            service.ConfigureLicenseModeFromConfigurationFile("Sesam", false);
            if (LicenceSupportPageUrl == null)
            {
                LicenceSupportPageUrl = service.GetLicenceSupportUrl();
            }
            return service;
        });
        /// <summary>
        /// Lazy-initialized release date of the product, used for licensing compatibility checks
        /// </summary>
        private static readonly Lazy<DateTime> ProductReleaseDate = new(() =>
            File.GetLastWriteTimeUtc(Assembly.GetExecutingAssembly().Location));
        
        private static string FormatElapsedTime(Stopwatch stopwatch) => $"Time used: '{stopwatch.ElapsedMilliseconds}ms'";
       
        private static string FormatLicenseUsage(FeatureInfo featureInfo) =>
            $"In use: '{featureInfo.TotalCloudLicensesInUse} of {featureInfo.TotalCloudLicensesAvailable}'";

        private static LicenseService LicensingService => LicensingServiceInstance.Value;


        
        /// <summary>
        /// Runs the real feature check first, and on failure probes a second feature to tell an
        /// unreachable server from a missing WIND licence. The probe releases its licence at once,
        /// so the extra login is not kept.
        /// </summary>
        public static async Task<(bool Success, string message, long NumberOfDaysLicenceIsValid)> CheckWindManagerLicenseAsync(bool releaseLicenceImmediately = false)
        {
            var result = await CheckLicenseAsync(FeatureName, releaseLicenceImmediately);
            if (result.Success)
            {
                return result;
            }
            try
            {
                // Check if any license is active
                if ((await CheckLicenseAsync(DummyFeature, true)).Success)
                {
                    {
                        string msg = result.message + " | " + $"Note: Licensing system is reachable, but '{FeatureName}' licence is not valid. ";
                        return (false, msg, result.NumberOfDaysLicenceIsValid);
                    }
                }
                else
                {
                    {
                        string msg = result.message + " | " + $"Note: Licensing system cannot be reached. ";
                        return (false, msg, result.NumberOfDaysLicenceIsValid);
                    }
                }
            }
            catch
            {
                string msg = result.message + " | " + $"Note: Licensing system cannot be reached. ";
                return (false, msg, result.NumberOfDaysLicenceIsValid);
            }
        }
        /// <summary>
        /// Checks whether a valid license exists for the specified feature.
        /// </summary>
        public static async Task<(bool Success, string message, long NumberOfDaysLicenceIsValid)> CheckLicenseAsync(
            string featureName, bool releaseLicenceImmediately = false)
        {
            // The semaphore is not reentrant. Nothing called while it is held may wait on it
            // again, which is why the release and reset helpers below assume the caller already
            // holds it.
            await LockObject.WaitAsync();
            try
            {
                // A cached entry is reused only when it succeeded and either still holds a session
                // or the caller wants the licence released anyway. A success cached without a
                // session, for example after ReleaseThalesLicense, makes a caller passing false
                // log in again. Failed results are never served from the cache, so every failing
                // call goes back to the server.
                if (LicenseCache.TryGetValue(featureName, out var cached) &&
                    cached.Success && (cached.Session is not null|| releaseLicenceImmediately))
                {
                    return (true, cached.Message, cached.NumberOfDaysLicenceIsValid);
                }

                var stopwatch = Stopwatch.StartNew();
                LoginSession? session = null;
                string message = string.Empty;

                try
                {
                    // Availability + SDK errors
                    var (result, featureInfo) = LicensingService.CheckForLicenseAvailability(featureName, ProductReleaseDate.Value);

                    // Friendly customer display
                    string customerDisplay = await ResolveCustomerDisplayAsync(featureInfo.EntitlementId);

                    // Diagnostics
                    message += $"Licence for '{Product}/{featureName}' | Type: '{featureInfo.LicenseType.GetDisplayName()}' | Result: '{result}' | Code: '{featureInfo.ErrorStatusCode}'{customerDisplay} | Message: '{(string.IsNullOrEmpty(featureInfo.ErrorStatusMessage) ? "OK" : featureInfo.ErrorStatusMessage)}' | {FormatLicenseUsage(featureInfo)} | {FormatElapsedTime(stopwatch)} ";

                    // Login runs even when availability was not granted. Its exception is then
                    // caught below, and the partial diagnostic message is kept.
                    session = LicensingService.LogIn(featureName, ProductReleaseDate.Value);
                    message += "| Login successful | " + FormatElapsedTime(stopwatch) + " ";

                    if (releaseLicenceImmediately)
                    {
                        LogOutNow(session, LicensingService);
                        message += "| Licence released immediately | " + FormatElapsedTime(stopwatch) + " ";
                    }

                    var success = result == LicenseCheckResult.Available;
                    // The session is cached only when it is kept open, so later releases log out
                    // just sessions that are still held.
                    LicenseCache[featureName] =
                        (success, message, CalculateDaysFromLeaseExpirationDate(featureInfo), releaseLicenceImmediately ? null : session);
                    // This recalculates the days instead of reusing the cached value, so it can
                    // differ from the cached number if a day boundary passes in between.
                    return (success, message, CalculateDaysFromLeaseExpirationDate(featureInfo));
                }
                catch (LicensingException licEx)
                {
                    // A failed login leaves session null, so the logout here only acts when the
                    // exception came after a successful login.
                    var logoutResult = LogOutNow(session, LicensingService);
                    message +=
                        $"| Thales Licence Exception for '{Product}/{featureName}': '{licEx.Message}' | Code: '{licEx.ErrorCode}' | {FormatElapsedTime(stopwatch)} | {logoutResult}";
                    // Days are reported as 0 on any exception, and the result is not cached.
                    return (false, message, 0);
                }
                catch (Exception ex)
                {
                    var logoutResult = LogOutNow(session, LicensingService);
                    message +=
                        $"| Exception while checking Thales Licence for '{Product}/{featureName}': '{ex.Message}' | {FormatElapsedTime(stopwatch)} | {logoutResult}";
                    return (false, message, 0);
                }
            }
            finally
            {
                LockObject.Release();
            }

            // Customer lookup is best effort. Any error just drops the customer part of the
            // message, so it never fails the licence check.
            static async Task<string> ResolveCustomerDisplayAsync(string entitlementId)
            {
                try
                {
                    var (customer, licenceType) = await LicensingService.ResolveCustomerDataAsync(entitlementId);
                    return !string.IsNullOrEmpty(customer) ? $" | Customer: '{customer}'" : "";
                }
                catch (Exception)
                {
                    return "";
                }
            }

            // Returns a short text for the diagnostic message instead of throwing, so a logout
            // failure cannot hide the original exception.
            static string LogOutNow(LoginSession? session, LicenseService? licensingService)
            {
                try
                {
                    if (session is not null && licensingService is not null)
                    {
                        licensingService.LogOut(session);
                    }
                }
                catch (Exception)
                {
                    return "Logout error.";
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Passing null releases and forgets every feature. Passing a name affects only that entry.
        /// Sessions are logged out before the entries are removed so no held licence is left
        /// without a reference.
        /// </summary>
        public static void ResetLicenseCache(string? featureName = null)
        {
            // This is a synchronous wait on the same semaphore used by the async check, so it
            // blocks the calling thread while a check is running.
            LockObject.Wait();
            try
            {
                if (featureName is null)
                {
                    ReleaseAllCachedSessions();
                    LicenseCache.Clear();
                }
                else
                {
                    ReleaseCachedSession(featureName);
                    LicenseCache.Remove(featureName);
                }
            }
            finally
            {
                LockObject.Release();
            }
        }

        /// <summary>
        /// Must only be called while the semaphore is held.
        /// </summary>
        private static void ReleaseAllCachedSessions()
        {
            foreach (var (_, cached) in LicenseCache)
            {
                TryLogOut(cached.Session);
            }
        }

        private static void ReleaseCachedSession(string featureName)
        {
            if (LicenseCache.TryGetValue(featureName, out var cached))
            {
                TryLogOut(cached.Session);
            }
        }

        /// <summary>
        /// Logout errors are swallowed so that one failing session does not stop the others from
        /// being released or the cache from being cleared.
        /// </summary>
        private static void TryLogOut(LoginSession? session)
        {
            if (session is null)
            {
                return;
            }

            try
            {
                LicensingService.LogOut(session);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Explicitly releases the Thales license for the specified feature without clearing the license cache.
        /// This method should be called when the Thales license should be returned to the Thales licensing service
        /// for other applications to use, typically when the current application no longer needs the license.
        /// 
        /// This method logs out the active Thales licensing session for the specified feature, which will release
        /// the license back to the Thales server. The license cache result (validity status) is preserved
        /// so subsequent calls to CheckLicenseAsync return the cached validation result without
        /// attempting to re-acquire the Thales license.
        /// </summary>
        /// <param name="featureName">The name of the feature whose license session should be released</param>
        public static (bool Success, string Message) ReleaseThalesLicense(string featureName)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            LockObject.Wait();
            try
            {
                // Both a missing entry and an entry whose session was already released report
                // failure.
                if (!LicenseCache.TryGetValue(featureName, out var cached) || cached.Session is null)
                {
                    string msgNoSession = $"No active session found for '{Product}/{featureName}' | {FormatElapsedTime(stopwatch)} ";
                    return (false, msgNoSession);
                }

                // Explicitly log out - this releases the license back to the Thales service
                LicensingService.LogOut(cached.Session);

                // Update cache to reflect that the session is no longer active
                LicenseCache[featureName] = (cached.Success, cached.Message, cached.NumberOfDaysLicenceIsValid, null);

                string successMsg = $"Licence released for '{Product}/{featureName}' | {FormatElapsedTime(stopwatch)} ";
                return (true, successMsg);
            }
            catch (LicensingException licEx)
            {
                string msg = $"Thales Licence Exception for '{Product}/{featureName}': '{licEx.Message}' | Code: '{licEx.ErrorCode}' | {FormatElapsedTime(stopwatch)} ";
                return (false, msg);
            }
            catch (Exception ex)
            {
                string msg = $"Exception while releasing Thales Licence for '{Product}/{featureName}': '{ex.Message}' | {FormatElapsedTime(stopwatch)} ";
                return (false, msg);
            }
            finally
            {
                LockObject.Release();
            }
        }

        /// <summary>
        /// Explicitly releases all Thales licenses that have been acquired by this application.
        /// This method should be called when the application no longer needs the licenses,
        /// for example on application shutdown.
        /// </summary>
        public static (bool Success, string Message) ReleaseAllThalesLicenses()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            bool success = true;
            var errorMessages = new List<string>();
            var releasedCount = 0;

            LockObject.Wait();
            try
            {
                var licensingService = LicensingService;
                var releasedFeatures = new List<string>();

                // Log out all cached sessions
                foreach (var (featureName, cached) in LicenseCache)
                {
                    if (cached.Session is not null)
                    {
                        // This counts attempts, including sessions whose logout then fails, so the
                        // reported number can exceed the number actually released.
                        releasedCount++;
                        try
                        {
                            licensingService.LogOut(cached.Session);
                            releasedFeatures.Add(featureName);
                        }
                        catch (Exception ex)
                        {
                            success = false;
                            errorMessages.Add($"Error releasing session for {featureName}: {ex.Message}");
                        }
                    }
                }

                // Remove all cached sessions
                foreach (var featureName in releasedFeatures.Where(LicenseCache.ContainsKey))
                {
                    LicenseCache.Remove(featureName);
                }

                string errors = errorMessages.Count > 0 ? " | Errors: " + string.Join(", ", errorMessages) : string.Empty;
                string resultMessage = $"Released {releasedCount} licence session(s) for '{Product}' {errors} | {FormatElapsedTime(stopwatch)}";
                return (success, resultMessage);
            }
            catch (Exception ex)
            {
                string msg = $"Exception while releasing licences for '{Product}': '{ex.Message}' | {FormatElapsedTime(stopwatch)} ";
                return (false, msg);
            }
            finally
            {
                LockObject.Release();
            }
        }
        /// <summary>
        /// TimeSpan.Days truncates toward zero. An expiry 2 days and 23 hours ahead gives 2, and
        /// one 12 hours in the past gives 0, not -1. Perpetual leases give very large values, for
        /// example about 36 900 for 101 years.
        /// </summary>
        internal static int CalculateDaysFromLeaseExpirationDate(FeatureInfo featureInfo)
        {
            TimeSpan timeSpan = featureInfo.LeaseExpirationDate.Subtract(DateTime.Now);
            return timeSpan.Days;
        }
    }
}
