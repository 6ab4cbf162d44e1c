/*
 * Builds request XML as plain strings: each generator escapes its one caller-supplied value with
 * SecurityElement.Escape, so characters such as < or & cannot break the markup, and the three
 * scope generators wrap their element in a sentinelScope root through Scope.
 */
using System.Security;

namespace MELVENIX.One.Licensing.Thales;

/// <summary>
/// The scope, query and action XML documents that LicenseService hands to the Sentinel API.
/// </summary>
public static class QueryXml
{
    public const string QueryFingerprintInfo = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><sentinelQuery><fingerprintInfo/></sentinelQuery>";
    public const string TransferActionSync = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><sentinelTransfer><action>sync</action></sentinelTransfer>";

    /// <summary>
    /// For example, the feature name "a&amp;b" yields
    /// &lt;sentinelScope&gt;&lt;feature&gt;&lt;name&gt;a&amp;amp;b&lt;/name&gt;&lt;/feature&gt;&lt;/sentinelScope&gt;.
    /// </summary>
    public static string GenerateScopeFeatureInfo(string featureName) => Scope($"<feature><name>{SecurityElement.Escape(featureName)}</name></feature>");

    public static string GenerateScopeLicenseInfo(string featureName) => Scope($"<license><featureName>{SecurityElement.Escape(featureName)}</featureName></license>");

    public static string GenerateScopeFingerprintInfo(string lockingCode) => Scope($"<fingerprint><lockingCriteria>{SecurityElement.Escape(lockingCode)}</lockingCriteria></fingerprint>");

    /// <summary>
    /// Has its own sentinelUninstall root rather than a scope wrapper.
    /// </summary>
    public static string GenerateUninstallRequest(string licenseHash) =>
        $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><sentinelUninstall><licenseHash>{SecurityElement.Escape(licenseHash)}</licenseHash></sentinelUninstall>";

    /// <summary>
    /// Inserts content unescaped, so callers must pass markup whose values are already escaped.
    /// </summary>
    private static string Scope(string content) => $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><sentinelScope>{content}</sentinelScope>";
}
