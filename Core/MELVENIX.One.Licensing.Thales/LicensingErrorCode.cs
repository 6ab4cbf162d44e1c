namespace MELVENIX.One.Licensing.Thales;

/// <summary>
/// Classifies a licensing failure; LicenseService.ClassifyThalesErrorCode maps the Sentinel status codes onto it.
/// </summary>
public enum LicensingErrorCode
{
    NoError,
    ThalesError,
    InvalidThalesErrorXml,
    FeatureNotAvailable,
    UsageLimitReached,
    LicenseExpired,
    LicenseVersionNotHighEnough,
    NetworkServerUnreachable,
    CloudLicenseError,
    LicenseModeNotSet,
    FileError,
    SystemError
}
