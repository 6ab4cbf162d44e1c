using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// License operations definition
    /// </summary>
    public interface ITaskLicenseService
    {
        /// <summary>
        /// Performs the license check-out
        /// </summary>
        /// <param name="licenseKey">License key</param>
        void CheckOutLicense(string licenseKey);

        /// <summary>
        /// Performs the license check-in
        /// </summary>
        /// <param name="licenseKey">License key</param>
        void CheckInLicense(string licenseKey);
    }
}
