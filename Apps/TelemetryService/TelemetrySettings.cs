namespace MELVENIX.Sesam.TelemetryService
{
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Represents the settings required for telemetry configuration.
    /// </summary>
    public class TelemetrySettings
    {
        /// <summary>
        /// Gets or sets the sender key.
        /// </summary>
        [Required(ErrorMessage = "SenderKey is required.")]
        public string SenderKey { get; set; }

        /// <summary>
        /// Gets or sets the telemetry endpoint base URL.
        /// </summary>
        [Required(ErrorMessage = "TelemetryEndpointBaseUrl is required.")]
        public string TelemetryEndpointBaseUrl { get; set; }
    }
}
