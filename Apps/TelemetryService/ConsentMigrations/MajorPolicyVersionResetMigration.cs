namespace MELVENIX.Sesam.TelemetryService.ConsentMigrations
{
    using MELVENIX.Sesam.Telemetry.PreferenceClient.DTO;
    using MELVENIX.Sesam.Telemetry.PreferenceClient.Interfaces;
    using MELVENIX.Sesam.TelemetryService.PolicyVersionProviders;
    using System;

    /// <summary>
    /// Resets consent when the stored preference was given under an older major policy version, so
    /// the user has to choose again.
    /// </summary>
    public class MajorPolicyVersionResetMigration : IConsentMigration
    {
        private readonly ITelemetryPolicyVersionProvider policyVersionProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="MajorPolicyVersionResetMigration"/> class.
        /// </summary>
        /// <param name="versionProvider">Provides the current telemetry policy version to compare against stored user version.</param>
        public MajorPolicyVersionResetMigration(ITelemetryPolicyVersionProvider versionProvider)
        {
            this.policyVersionProvider = versionProvider;
        }

        /// <summary>
        /// Determines whether the migration should be applied by comparing
        /// the major policy version (semantic versioning) of stored user preference
        /// with the current policy version.
        /// </summary>
        /// <param name="preference">The user's current telemetry preference record.</param>
        /// <returns>
        /// True if the user's stored preference indicates a previous major policy version.
        /// Returns false if the user has no stored policy version or if the user
        /// is already on the current major version.
        /// </returns>
        public bool ShouldApply(UserTelemetryPreference preference)
        {
            // A stored version of null never triggers the reset, including records this migration
            // has already cleared. An unparsable stored version counts as major 0, e.g. "abc"
            // against "2.0.0" gives 0 < 2 and applies.
            return preference.TelemetryPolicyVersion != null && GetMajor(preference.TelemetryPolicyVersion) < GetMajor(this.policyVersionProvider.GetCurrentVersion());
        }

        /// <summary>
        /// Applies the major version reset consent migration to the specified preference object.
        /// </summary>
        /// <param name="preference">
        /// The current user preference object that should be updated based on the new policy version.
        /// </param>
        /// <returns>
        /// A modified UserTelemetryPreference instance with:
        /// - Updated TelemetryPreference set to Unset
        /// - Cleared policy version
        /// - A refreshed timestamp indicating when consent was updated
        ///
        /// The caller may persist this returned object to finalize the migration result.
        /// </returns>
        public UserTelemetryPreference Apply(UserTelemetryPreference preference)
        {
            // The passed object is changed in place as well as returned.
            preference.TelemetryPreference = TelemetryPreference.Unset;
            preference.TelemetryPolicyVersion = null;
            preference.Timestamp = DateTime.UtcNow;

            return preference;
        }

        /// <summary>
        /// Extracts the major component of a semantic version string.
        /// </summary>
        /// <param name="version">The version string in semantic version format (e.g., "1.4.3").</param>
        /// <returns>
        /// The major version number as an integer.
        /// Returns 0 if the version string cannot be parsed.
        /// </returns>
        private static int GetMajor(string version)
        {
            // Version.TryParse needs at least major.minor, so "2" alone fails and yields 0.
            return System.Version.TryParse(version, out var v) ? v.Major : 0;
        }
    }
}
