namespace MELVENIX.One.Licensing.Thales.Enums;

/// <summary>
/// How a licence is obtained. The configuration file stores the member names, so they must not be renamed.
/// </summary>
public enum LicenseMode
{
    Unset,
    Unknown,
    Standalone,
    Network,
    Cloud,
    Lease,
    AccessKey,
    NetworkLease
}

public static class LicenseModeExtensions
{
    /// <summary>
    /// The text shown to users for a mode, e.g. in the licence manager's key list and in diagnostics.
    /// </summary>
    public static string GetDisplayName(this LicenseMode mode) => mode switch
    {
        LicenseMode.Unset => "Not set",
        LicenseMode.AccessKey => "Access key",
        LicenseMode.NetworkLease => "Network lease",
        _ => mode.ToString()
    };
}
