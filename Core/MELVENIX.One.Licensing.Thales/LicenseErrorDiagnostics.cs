namespace MELVENIX.One.Licensing.Thales;

/// <summary>
/// Internal diagnostics container for license errors.
/// Helps track where it failed without exposing config paths in user-facing messages.
/// </summary>
public class LicenseErrorDiagnostics
{
    /// <summary>
    /// These fields are filled only for internal diagnostics; keep them out of user-facing
    /// messages. Empty string and Guid.Empty mean not set.
    /// </summary>
    public string ConfigEnvVar { get; set; } = string.Empty;
    public string ConfigurationFilePath { get; set; } = string.Empty;
    public string LicensePath { get; set; } = string.Empty;
    public string LicenseMode { get; set; } = string.Empty;
    public string RegistrationToken { get; set; } = string.Empty;
    public Guid CustomerId { get; set; } = Guid.Empty;
    public bool LicenseFileExists { get; set; }
}
