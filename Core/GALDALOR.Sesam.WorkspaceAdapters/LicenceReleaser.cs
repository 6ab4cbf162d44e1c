/*
 * Frees the licences held when the workspace closes. Each occupied licence is checked in through
 * the task licence service when one is set, or else released through the entitlement service. Any
 * exception stops the loop, so later licences stay held; the error is only written to the trace.
 */
using System.Collections.Generic;
using System.Linq;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using TWrite = System.Diagnostics.Trace;

namespace GALDALOR.Sesam.WorkspaceAdapters
{
    public sealed class LicenceReleaser
    {
        private IEntitlementService _entitlementService;

        public LicenceReleaser(IEntitlementService entitlementService)
        {
            _entitlementService = entitlementService;
        }

        public void OnWorkspaceClosed()
        {
            // ToList takes a snapshot, so releasing licences during the loop does not alter the
            // sequence being walked.
            IEnumerable<LicenceInfo> occupiedLicences = _entitlementService.GetOccupiedLicences(false).ToList();
            try
            {
                foreach (var occupiedLicence in occupiedLicences)
                {
                    // Checked once per licence, so the path taken follows the static service as it
                    // stands at each step.
                    if (ExecutableTaskBase.TaskLicenseService != null)
                    {
                        ExecutableTaskBase.TaskLicenseService.CheckInLicense(occupiedLicence.LicenceKey);
                    }
                    else
                    {
                        _entitlementService.ReleaseLicence(occupiedLicence);
                    }
                }
            }
            catch
            {
                TWrite.WriteLine("An error occurred while releasing licences on workspace closure.");
            }
        }
    }
}
