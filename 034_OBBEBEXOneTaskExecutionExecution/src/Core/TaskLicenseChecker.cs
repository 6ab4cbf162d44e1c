using System;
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

        public TaskLicenseChecker(ExecutableTaskBase task)
        {
        }

        public void Dispose()
        {
        }

        public void CheckOutLicenses()
        {
        }
    }
}
