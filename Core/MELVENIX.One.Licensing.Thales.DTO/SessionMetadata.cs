using MELVENIX.One.Licensing.Thales.Enums;

namespace MELVENIX.One.Licensing.Thales.DTO;

/// <summary>
/// What LicenseService records about a login session it handed out.
/// </summary>
public class SessionMetadata
{
    public LicenseMode Mode { get; set; }
    public string FeatureName { get; set; } = "";
    public string NetworkServer { get; set; } = "";
    public DateTime LoginTime { get; set; }
}
