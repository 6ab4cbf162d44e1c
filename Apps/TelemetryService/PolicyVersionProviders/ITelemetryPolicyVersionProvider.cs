namespace MELVENIX.Sesam.TelemetryService.PolicyVersionProviders
{
    /// <summary>
    /// Supplies the current version of the telemetry policy/consent document.
    /// </summary>
    public interface ITelemetryPolicyVersionProvider
    {
        /// <summary>
        /// Returns the current telemetry policy version (semantic version string).
        /// Example: "1.0.0"
        /// </summary>
        /// <returns>Current policy version string</returns>
        string GetCurrentVersion();
    }
}
