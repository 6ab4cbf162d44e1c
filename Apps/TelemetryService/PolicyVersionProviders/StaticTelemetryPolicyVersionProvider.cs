namespace MELVENIX.Sesam.TelemetryService.PolicyVersionProviders
{
    /// <summary>
    /// Provides a static (build-time defined) telemetry policy version.
    /// </summary>
    public class StaticTelemetryPolicyVersionProvider : ITelemetryPolicyVersionProvider
    {
        /// <summary>
        /// Its major part is compared with the stored version by MajorPolicyVersionResetMigration;
        /// raising it resets earlier consent to Unset.
        /// </summary>
        private const string Version = "1.0.0";

        /// <summary>
        /// Returns the compile-time version of the telemetry policy.
        /// </summary>
        /// <returns>Policy version string (e.g., "1.0.0")</returns>
        public string GetCurrentVersion()
        {
            return Version;
        }
    }
}
