/*
 * Checks licences out and back in for tasks, caching each occupied licence by key under a lock so
 * that concurrent calls stay consistent. A key is occupied once from the entitlement service and
 * reused by later check-outs until CheckInLicense releases it and drops it from the cache.
 */
using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sigma.ApplicationCore;
using System;
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    /// <summary>
    ///     Implements handling of licensing with tasks that are executed by a task executor.
    /// </summary>
    public class TaskLicensingService : ITaskLicenseService, ILocalizable
    {
        public enum LocalizationKeys
        {
            LicenceNotAvailable
        }

        /// <summary>
        /// Holds only licences that were available when checked out, and also serves as the lock
        /// object for both methods.
        /// </summary>
        private readonly Dictionary<string, LicenceInfo> licences;

        private readonly IEntitlementService entitlementService;

        public TaskLicensingService(IEntitlementService iEntitlementService, ILocalizationService localizationService)
        {
            this.entitlementService = iEntitlementService ?? throw new ArgumentNullException("iEntitlementService");
            this.LocalizationService = localizationService ?? throw new ArgumentException("localizationService");
            this.licences = new Dictionary<string, LicenceInfo>();
        }

        public ILocalizationService LocalizationService { get; }

        public void CheckOutLicense(string licenceKey)
        {
            lock (this.licences)
            {
                // A cached entry is reused instead of occupying the licence again, but its
                // IsAvailable is still checked each time.
                var licenceInfo = this.licences.TryGetValue(licenceKey, out var info)
                    ? info
                    : this.entitlementService.OccupyLicence(licenceKey, false);
                if (licenceInfo == null || !licenceInfo.IsAvailable)
                {
                    // Falls back to a generic text when the entitlement service returned no info
                    // or no warning.
                    string message = this.FormatLocalizedString(LocalizationKeys.LicenceNotAvailable, licenceKey,
                    licenceInfo?.WarningMessage ?? "Licence " + licenceKey + " not available.");
                    System.Diagnostics.Trace.TraceError(message);
                    throw new UnauthorizedAccessException(message);
                }

                if (!this.licences.ContainsKey(licenceKey))
                {
                    this.licences.Add(licenceKey, licenceInfo);
                }
            }
        }

        public void CheckInLicense(string licenceKey)
        {
            lock (this.licences)
            {
                if (!this.licences.TryGetValue(licenceKey, out var info))
                {
                    // Unknown keys are ignored, so checking in twice releases the licence only
                    // once.
                    return;
                }

                this.entitlementService.ReleaseLicence(info);
                _ = this.licences.Remove(licenceKey);
            }
        }
    }
}
