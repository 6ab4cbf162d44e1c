namespace MELVENIX.One.Licensing.Thales.Enums;

/// <summary>
/// Level of the licensing component's own log; the configuration file stores the member name.
/// </summary>
public enum LogLevel
{
    Debug,
    Information,
    Warning,
    Error
}

/// <summary>
/// Which licence manager build LicenseConfiguration.InvokeLicenseManager starts.
/// </summary>
public enum RuntimeState
{
    Undefined,
    Search,
    Net80,
    Net80Windows
}

/// <summary>
/// Where the licence manager's product list comes from (configuration element PopulateProductListMethod).
/// </summary>
public enum PopulateProductListMethod
{
    AllAvailable,
    FromEMS
}

/// <summary>
/// What a licence seat is shared by: the host and user (default), or the host and process.
/// </summary>
public enum LicenseSharingId
{
    HostnamePlusUsername,
    HostnamePlusProcessId
}
