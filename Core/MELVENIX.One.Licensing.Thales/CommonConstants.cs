namespace MELVENIX.One.Licensing.Thales
{
    public static class CommonConstants
    {
        /// <summary>
        /// Valid TCP port range; port 0 is excluded.
        /// </summary>
        public const int MaxTCPPort = 65535;
        public const int MinTCPPort = 1;
        public const int NetworkLicenseServerPort = 5093;
        public const int NetworkPingTimeoutMs = 5000;
        public const int NetworkConnectionTimeoutMs = 5000;
        public const int MaxRetryDelayMs = 30000;
        public const int MaxLoginRetry = 3;
        /// <summary>
        /// Internal errors get twice the login retries of other failures.
        /// </summary>
        public const int MaxLoginInternalErrorRetry = 6;

        // SSA returns ssa_ss_already_initialized here when the health-check task cannot address the
        // license server while another process owns the global Sentinel client library session.
        public const int SentinelClientLibraryAlreadyInitializedStatusCode = 210132;

        // Server reachability caching:
        // After a logon failure indicating network errors, skip API attempts for this many seconds.
        // Emergency Login is still attempted independently.
        public const int ServerUnreachableCooldownSeconds = 120;
        // Timeout for the reachability probe in milliseconds. If the license server is unreachable,
        // the probe fails within this window instead of holding the customer waiting for the
        // licence acquisition timeout (60s).
        public const int ServerReachabilityCheckTimeoutMs = 2000;

        /// <summary>
        /// With 5 retries at 5000 ms each, up to 25 seconds of delay are spent before giving up.
        /// </summary>
        public const int LeaseRevocationSyncRetryDelayMs = 5000;
        public const int LeaseRevocationMaxSyncRetries = 5;

        public const int DefaultLicenseSyncPollIntervalSeconds = 10;
        public const int LicenseSyncResourceLockTimeoutMinutes = 5;

        public const string DefaultFeatureName = "ACTIVATION_VALIDATION";
        public const string AlternativeLicenceConfigurationFilesFolder = "KeyLicenceFiles";
        public const string ConfigurationFileNameFormat = "LicenceManagerConfiguration{0}.xml";
        public const string Localhost = "localhost";
        /// <summary>
        /// The search pattern and the prefix must stay in step so that every log file written with
        /// the prefix is matched.
        /// </summary>
        public const string DotNetLogFilePattern = "LicenceComponentLogs-*.log";
        public const string DotNetLogFilePrefix = "LicenceComponentLogs-";
        public const string NativeLogFileName = "NativeLicenceComponentLogs.log";

        public const string AddKeyParameterPrefix = "AddKey=";
        public const string ProductParameterPrefix = "product=";
        public const string PortParameterPrefix = "port=";

        public const string DefaultScpPathFlag = "defaultscppath";


        /// <summary>
        /// UTC so that Unix timestamps convert without a local time zone offset.
        /// </summary>
        public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// For example, "Pro" gives "LicenceManagerConfigurationPro.xml", and a null product gives
        /// "LicenceManagerConfiguration.xml".
        /// </summary>
        public static string GetConfigurationFileName(string product)
        {
            return string.Format(ConfigurationFileNameFormat, product);
        }
    }
}
