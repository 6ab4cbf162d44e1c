// Stand-in for the Sentinel RMS .NET licensing API (com.sntl.licensing), written from the calls that
// 041 (LicenseService) and the entitlement checks make. It stands for a licence server that holds no
// licence at all: feature and licence queries, logins, licence installs and synchronisations are
// refused with a LicensingException whose message is the status XML that LicenseService parses.
// There is no key, setting or call that makes it grant a licence.
using System.Net;

namespace com.sntl.licensing;

/// <summary>Name/value settings handed to the API (configuration, context, login and identity attributes).</summary>
public sealed class Attribute : IDisposable
{
    internal Dictionary<string, string> Values { get; } = new(StringComparer.Ordinal);

    public void set(string name, string value) => Values[name] = value ?? "";

    public void Dispose() => Values.Clear();
}

/// <summary>Query names accepted by ApplicationContext.getInfo and LoginSession.getSessionInfo.</summary>
public static class LicensingConstants
{
    public const string SNTL_QUERY_LICENSE_INFO_LATEST = "SNTL_QUERY_LICENSE_INFO_LATEST";
    public const string SNTL_QUERY_FEATURE_INFO_LATEST = "SNTL_QUERY_FEATURE_INFO_LATEST";
    public const string SNTL_QUERY_SYNC_LICENSE_JOB_INFO_LATEST = "SNTL_QUERY_SYNC_LICENSE_JOB_INFO_LATEST";
    public const string SNTL_SESSIONINFO_LATEST = "SNTL_SESSIONINFO_LATEST";
}

/// <summary>
/// A failure reported by the licensing runtime. Message is the status XML
/// (sentinelInfo/status/statusCode and statusMessage).
/// </summary>
public class LicensingException : Exception
{
    // Status codes of the refusals (the same numbers LicenseService classifies).
    internal const int FeatureNotFound = 210018;
    internal const int ServerUnreachable = 210005;
    internal const int InvalidLicense = 210150;

    private readonly int statusCode;

    public LicensingException(int statusCode, string statusMessage)
        : base("<?xml version=\"1.0\" encoding=\"UTF-8\"?><sentinelInfo><status><statusCode>" + statusCode +
               "</statusCode><statusMessage>" + WebUtility.HtmlEncode(statusMessage) + "</statusMessage></status></sentinelInfo>")
    {
        this.statusCode = statusCode;
    }

    public int getStatusCode() => statusCode;
}

/// <summary>Process-wide set-up of the licensing runtime (trace files, licence file path); a source without licences needs none of it.</summary>
public static class LicensingAPI
{
    public static void configure(Attribute attributes)
    {
    }

    public static void cleanup()
    {
    }
}

/// <summary>
/// The connection to a licence source (appcontext_contact_server: "no-net" for local licences, a host
/// name for a network server, "sntl-cloudlm" for the cloud). The source holds no licence.
/// </summary>
public class ApplicationContext
{
    internal IReadOnlyDictionary<string, string> Attributes { get; }

    public ApplicationContext(Attribute attributes)
    {
        Attributes = new Dictionary<string, string>(attributes.Values);
    }

    internal string ContactServer => Attributes.TryGetValue("appcontext_contact_server", out var server) ? server : "no-net";

    public string getInfo(string scope, string query)
    {
        switch (query)
        {
            case LicensingConstants.SNTL_QUERY_LICENSE_INFO_LATEST:
            case LicensingConstants.SNTL_QUERY_FEATURE_INFO_LATEST:
                throw new LicensingException(LicensingException.FeatureNotFound, $"Feature not found on {ContactServer}: no licence is installed");
            case LicensingConstants.SNTL_QUERY_SYNC_LICENSE_JOB_INFO_LATEST:
                throw new LicensingException(LicensingException.ServerUnreachable, "No licence synchronisation job: the licence service cannot be reached");
            default:
                // A fingerprint query: the machine's identity for the locking criteria in the scope.
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><fingerprintInfo><hostName>" + WebUtility.HtmlEncode(Environment.MachineName) +
                       "</hostName><scope>" + WebUtility.HtmlEncode(scope) + "</scope></fingerprintInfo>";
        }
    }

    public void transfer(string action) =>
        throw new LicensingException(LicensingException.ServerUnreachable, "Licence synchronisation failed: the licence service cannot be reached");

    public void install(string licenseLine) =>
        throw new LicensingException(LicensingException.InvalidLicense, "The licence is not valid for this machine");

    public void uninstall(string request) =>
        throw new LicensingException(LicensingException.FeatureNotFound, "No licence is installed");
}

/// <summary>A licence checkout. login always fails: the licence source has no such feature.</summary>
public class LoginSession
{
    public void login(ApplicationContext context, string featureName, Attribute attributes) =>
        throw new LicensingException(LicensingException.FeatureNotFound, $"Feature '{featureName}' not found on {context.ContactServer}");

    public void logout()
    {
    }

    public string getSessionInfo(string query) =>
        "<?xml version=\"1.0\" encoding=\"UTF-8\"?><sessionInfo><sessionId>" + GetHashCode() +
        "</sessionId><keyTimeLeftInSecs>0</keyTimeLeftInSecs><lastErrorStatus>" + LicensingException.FeatureNotFound + "</lastErrorStatus></sessionInfo>";
}

/// <summary>The user identity sent with a login.</summary>
public class Identity
{
    private readonly Dictionary<string, string> values;

    public Identity(ApplicationContext context, Attribute attributes)
    {
        values = new Dictionary<string, string>(attributes.Values);
    }

    public string serialize() => string.Join(";", values.Select(v => v.Key + "=" + v.Value));
}
