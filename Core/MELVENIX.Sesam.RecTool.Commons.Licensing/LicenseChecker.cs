/*
 * Grants feature licences through a lazily built licence service and keeps the resulting login
 * sessions until they are released. All state is static and guarded by one lock, so every
 * LicenseChecker instance shares one service and one ticket list. GetLicenceTicket builds the
 * service on first use and checks the feature's availability against the executing assembly's last
 * write time. It then logs in and records the session. Dispose or the finalizer logs out every
 * recorded session and empties the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using com.sntl.licensing;
using MELVENIX.One.Licensing.Thales;
using MELVENIX.One.Licensing.Thales.Enums;
using LicensingException = MELVENIX.One.Licensing.Thales.LicensingException;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.Commons.Licensing;

/// <summary>
/// Checks out licence tickets for features and releases them when disposed.
/// </summary>
public class LicenseChecker : IDisposable
{
    #region Class fields

    /// <summary>
    /// Holds at most one ticket per feature name across the whole process, because GetLicenceTicket
    /// skips names already listed and disposing any instance logs out and clears all of them.
    /// </summary>
    private static readonly List<LicenseTicket> Tickets = new List<LicenseTicket>();
    private static readonly object LockObject = new object();
    /// <summary>
    /// Created once by BuildLicensingService and then reused; ReleaseAllLicenses leaves it in
    /// place.
    /// </summary>
    private static LicenseService? licenceService = null;
    private const string Product = "Sesam";
    #endregion

    /// <summary>
    /// Get the licence ticket for this feature
    /// </summary>
    /// <param name="logger">Logger so that we can log some information while using the license</param>
    /// <param name="featureName"></param>
    /// <exception cref="Exception"></exception>
    public void GetLicenceTicket(ILogger logger, string featureName)
    {
        lock (LockObject)
        {
            // if we've already found this ticket before
            if (Tickets.Any(t => t.FeatureName == featureName))
            {
                // A repeat request for a feature already held returns here without contacting the
                // service or writing a log entry.
                return;
            }

            try
            {
                var currentAssembly = Assembly.GetExecutingAssembly();

                if (licenceService is null)
                {
                    licenceService = BuildLicensingService();
                }
                if (licenceService is null)
                {
                    throw new Exception("Licence service could not be initialized.");
                }

                // The assembly's last write time is passed to both the availability check and the
                // login.
                var lastWriteTime = File.GetLastWriteTime(currentAssembly.Location);

                var (result, featureInfo) = licenceService.CheckForLicenseAvailability(featureName, lastWriteTime);

                LicenseMode licenseType = featureInfo.LicenseType;
                LicensingErrorCode errorCode = featureInfo.ErrorStatusCode;
                string errorMessage = featureInfo.ErrorStatusMessage;
                int daysLeft = DaysLeft(featureInfo);
                string message = $"{Environment.NewLine}Licence info: '{featureName}' | Type: '{licenseType}' | Result: '{result}' | Code: '{errorCode}' | Message: '{errorMessage}' | Days Left: '{daysLeft}'";

                // This exception is caught by the general catch below, which logs it and rethrows
                // it wrapped as the inner exception of a new one.
                if (result != LicenseCheckResult.Available)
                {
                    // license not available
                    throw new Exception($"Licence check failed for feature '{featureName}'.\n{message}");
                }

                LoginSession session = licenceService.LogIn(featureName, lastWriteTime);

                Tickets.Add(new LicenseTicket(session, featureName));

                logger.LogInformation("Licence check successful.");
                logger.LogInformation($"{message}");
            }
            catch (LicensingException ex)
            {
                var message = $"Licence check failed for feature '{featureName}'. Licencing exception: {ex.Message}";

                logger.LogCritical(message);

                // Rewrapping keeps the service's ErrorCode, so callers can still tell licensing
                // failures apart from other exceptions.
                throw new LicensingException(message, ex.ErrorCode);
            }
            catch (Exception ex)
            {
                var message = $"Licence check failed for feature '{featureName}'. Exception: {ex.Message}";

                logger.LogCritical(message);

                throw new Exception(message, ex);
            }
        }
    }

    public void Dispose()
    {
        // Passing null means releases and their failures go unlogged. Because the list is static,
        // this logs out tickets obtained through any instance, not just this one.
        ReleaseAllLicenses(null);
        GC.SuppressFinalize(this);
    }

    ~LicenseChecker()
    {
        Dispose();
    }

    private static int DaysLeft(FeatureInfo featureInfo)
    {
        // TimeSpan.Days truncates toward zero, so an expiry 2 days 20 hours away gives 2. An
        // expiry already past gives a negative value, which is clamped to 0 below.
        TimeSpan ts = featureInfo.LeaseExpirationDate.Subtract(DateTime.Now);
        int result = ts.Days;

        if (result < 0)
        {
            result = 0;
        }

        return result;
    }

    private void ReleaseAllLicenses(ILogger? logger)
    {
        lock (LockObject)
        {
            // Each logout is attempted separately, so one failure does not stop the rest, and the
            // list is cleared afterwards in every case.
            foreach (LicenseTicket t in Tickets)
            {
                try
                {
                    t.Session.logout();
                    if (logger is not null)
                    {
                        logger.LogInformation($"Released license for feature '{t.FeatureName}'");
                    }
                }
                catch (LicensingException ex)
                {
                    if (logger is not null)
                    {
                        logger.LogError($"Failed to release license for feature '{t.FeatureName}'. Licensing exception: {ex.Message}");
                    }
                }
                catch (Exception ex)
                {
                    if (logger is not null)
                    {
                        logger.LogError($"Failed to release license for feature '{t.FeatureName}'. Exception: {ex.Message}");
                    }
                }
            }

            Tickets.Clear();
        }
    }

    /// <summary>
    /// Create and configure a <see cref="LicenseService"/> 
    /// </summary>
    /// <returns>A <see cref="LicenseService"/> object</returns>
    /// <exception cref="Exception"></exception>
    private LicenseService BuildLicensingService()
    {
        // Monitor locks are re-entrant, so taking LockObject again while GetLicenceTicket already
        // holds it does not block.
        lock (LockObject)
        {
            if (licenceService is not null)
            {
                return licenceService;
            }

            licenceService = new LicenseService();

            licenceService.ConfigureLicenseModeFromConfigurationFile(Product, false);
            return licenceService;
        }
    }
}
