using System;
using System.Collections.Generic;
using System.Linq;
using Allegro.TaskExecution;

namespace OBBEBEX.One.TaskExecution.ExecutionModel.Core
{
    /// <summary>
    /// Sealed and disposable so it can sit in a using block around a task run.
    /// </summary>
    public sealed class TaskLicenseChecker : IDisposable
    {
        private readonly ITaskLicenseService licenseService;

        private readonly RequiredLicenseAttribute[] licenses;

        private readonly List<RequiredLicenseAttribute> checkedOut = new List<RequiredLicenseAttribute>();

        public TaskLicenseChecker(ExecutableTaskBase task)
        {
            licenseService = task.GetLicenseService();
            licenses = (RequiredLicenseAttribute[])Attribute.GetCustomAttributes(task.GetType(), typeof(RequiredLicenseAttribute), true);
        }

        /// <summary>
        /// Checks in every licence this checker checked out.
        /// </summary>
        public void Dispose()
        {
            foreach (var license in checkedOut)
                licenseService.CheckInLicense(license.LicenseKey);
            checkedOut.Clear();
        }

        /// <summary>
        /// Checks out each licence the task class requires; a refused licence throws from the
        /// licence service, and a task that requires licences cannot run without one.
        /// </summary>
        public void CheckOutLicenses()
        {
            if (licenses.Length == 0)
                return;
            if (licenseService == null)
                throw new UnauthorizedAccessException("No licence service to check out " + string.Join(", ", licenses.Select(l => l.LicenseKey)) + ".");

            foreach (var license in licenses)
            {
                licenseService.CheckOutLicense(license.LicenseKey);
                checkedOut.Add(license);
            }
        }
    }
}
