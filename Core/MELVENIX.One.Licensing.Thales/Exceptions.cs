
/*
 * Defines the licensing exception types, each carrying a LicensingErrorCode set through the base
 * constructor. The login and logout failures pass their message through and also keep the numeric
 * Thales error code. The other five subclasses pass an empty message to the base and override
 * Message with fixed or formatted text.
 */
#pragma warning disable CA1716 // Method parameter must not be named the same as a keyword

namespace MELVENIX.One.Licensing.Thales
{
    public class LicensingException(string message, LicensingErrorCode errorCode) 
        : Exception(message)
    {
        /// <summary>
        /// Has a public setter, so a catch handler can change the code after the exception is
        /// thrown.
        /// </summary>
        public LicensingErrorCode ErrorCode { get; set; } = errorCode;
    }

    public class LoginFailedException(string message, int thalesErrorCode) : LicensingException(message, LicensingErrorCode.ThalesError)
    {
        public int ThalesErrorCode { get; } = thalesErrorCode;
    }

    public class LogoutFailedException(string message, int thalesErrorCode) 
        : LicensingException(message, LicensingErrorCode.ThalesError)
    {
        public int ThalesErrorCode { get; } = thalesErrorCode;
    }

    public class RemoteSessionException() 
        : LicensingException("", LicensingErrorCode.ThalesError)
    { 
        public override string Message => "Remote session is not allowed in this configuration";
    }

    public class LicenseUninstallFailureException(string feature) 
        : LicensingException("", LicensingErrorCode.ThalesError)
    {
        public string Feature { get; } = feature;
        /// <summary>
        /// Message does not include Feature; the feature name is available only through the Feature
        /// property.
        /// </summary>
        public override string Message => "Failed to uninstall network license";
    }

    public class LicenseInstallFailureInvalidLockingCodeException() 
        : LicensingException("", LicensingErrorCode.ThalesError)
    {
        public override string Message => "Failed to install network license";
    }

    public class LicenseFeatureNotAvailableException(string feature) 
        : LicensingException("", LicensingErrorCode.FeatureNotAvailable)
    {
        /// <summary>
        /// Formatted on each access from the Feature property, so a feature "X" yields "Feature X
        /// is not available".
        /// </summary>
        public override string Message => $"Feature {Feature} is not available";
        public string Feature { get; } = feature;
    }

    public class LicenseVersionNotHighEnoughException(string featureName, string productVersion, string licenseVersion) 
        : LicensingException("", LicensingErrorCode.LicenseVersionNotHighEnough)
    {
        /// <summary>
        /// Computed once at construction and stored. featureName appears only in this text and has
        /// no property of its own.
        /// </summary>
        public override string Message { get; } = $"Feature '{featureName}' is not available.  License version/date '{licenseVersion}' is not high enough.  Requires '{productVersion}' or higher.";
        public string ProductVersion { get; } = productVersion;
        public string LicenseVersion { get; } = licenseVersion;
    }
}
