using System.Xml;

namespace MELVENIX.One.Licensing.Thales;

/// <summary>
/// Reads and writes the Sentinel cloud configuration file (sntlcloudp_configuration_dnvas.xml), whose
/// location the environment variable SCP_CONFIG_FILEPATH_DNVAS gives. Its root element Configuration
/// holds one element per setting with the value in the attribute "value", e.g.
/// &lt;TenantHostAddress value="https://host"/&gt;.
/// </summary>
public static class ScpConfigFileUtils
{
    private const string ScpConfigEnvironmentVariable = "SCP_CONFIG_FILEPATH_DNVAS";
    private const string ScpConfigFileName = "sntlcloudp_configuration_dnvas.xml";

    private const string TenantHostAddressElement = "TenantHostAddress";
    private const string RegistrationTokenElement = "CloudConnectRegistrationToken";
    private const string FingerprintFriendlyNameElement = "FingerprintFriendlyName";
    private const string CustomersElement = "Customers";

    private static bool useDefaultScpConfigPath;

    private static string[] EnvironmentPaths =>
        (Environment.GetEnvironmentVariable(ScpConfigEnvironmentVariable) ?? "")
        .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    public static bool NoScpEnvironmentVariableDefined => EnvironmentPaths.Length == 0;

    public static bool MultipleScpConfigPaths => EnvironmentPaths.Length > 1;

    /// <summary>
    /// The configuration file: the (first) path of the environment variable, or the default path under
    /// the common application data folder when the variable is unset or UseDefaultScpConfigPath was called.
    /// </summary>
    public static string ScpConfigPath =>
        useDefaultScpConfigPath || NoScpEnvironmentVariableDefined
            ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Thales", ScpConfigFileName)
            : EnvironmentPaths[0].ExpandHomeDirectory();

    public static string ScpConfigPathDirectory => Path.GetDirectoryName(ScpConfigPath) ?? "";

    public static void UseDefaultScpConfigPath() => useDefaultScpConfigPath = true;

    /// <summary>
    /// The configuration file, or null when it does not exist or cannot be read.
    /// </summary>
    public static XmlDocument? LoadConfigurationFile()
    {
        var path = ScpConfigPath;
        if (!File.Exists(path))
        {
            LicenseLogger.Log.Debug("SCP configuration file {path} not found", path);
            return null;
        }

        try
        {
            var document = new XmlDocument();
            document.Load(path);
            return document;
        }
        catch (Exception ex) when (ex is XmlException or IOException or UnauthorizedAccessException)
        {
            LicenseLogger.Log.Error(ex, "Failed to read SCP configuration file {path}", path);
            return null;
        }
    }

    public static string GetTenantHostAddress() => GetValue(TenantHostAddressElement);

    public static string GetCloudConnectRegistrationToken() => GetValue(RegistrationTokenElement);

    public static void StoreRegistrationToken(string registrationToken) => Update(root => SetValue(root, RegistrationTokenElement, registrationToken));

    public static void ClearRegistrationToken() => Update(root => Remove(root, RegistrationTokenElement));

    public static void StoreFingerprintFriendlyName(string friendlyName) => Update(root => SetValue(root, FingerprintFriendlyNameElement, friendlyName));

    public static void ClearFingerprintFriendlyName() => Update(root => Remove(root, FingerprintFriendlyNameElement));

    /// <summary>
    /// The customer the lease fingerprints are registered to, or Guid.Empty when none is stored.
    /// </summary>
    public static Guid GetCustomerId()
    {
        var value = (LoadConfigurationFile()?.SelectSingleNode($"Configuration/{CustomersElement}/Customer") as XmlElement)?.GetAttribute("value");
        return Guid.TryParse(value, out var customerId) ? customerId : Guid.Empty;
    }

    public static void StoreCustomerId(Guid customerId) => Update(root =>
    {
        Remove(root, CustomersElement);
        var customer = root.OwnerDocument.CreateElement("Customer");
        customer.SetAttribute("value", customerId.ToString("D"));
        root.AppendChild(root.OwnerDocument.CreateElement(CustomersElement)).AppendChild(customer);
    });

    public static void ClearCustomers() => Update(root => Remove(root, CustomersElement));

    private static string GetValue(string element) =>
        (LoadConfigurationFile()?.SelectSingleNode($"Configuration/{element}") as XmlElement)?.GetAttribute("value") ?? "";

    private static void SetValue(XmlElement root, string element, string value)
    {
        var node = root.SelectSingleNode(element) as XmlElement ?? (XmlElement)root.AppendChild(root.OwnerDocument.CreateElement(element))!;
        node.SetAttribute("value", value ?? "");
    }

    private static void Remove(XmlElement root, string element)
    {
        foreach (var node in root.SelectNodes(element)!.Cast<XmlNode>().ToList())
        {
            root.RemoveChild(node);
        }
    }

    /// <summary>
    /// Loads the file (creating it when missing), applies the change and saves it for all users.
    /// </summary>
    private static void Update(Action<XmlElement> change)
    {
        var path = ScpConfigPath;
        var document = LoadConfigurationFile() ?? new XmlDocument();
        var root = document.DocumentElement ?? (XmlElement)document.AppendChild(document.CreateElement("Configuration"))!;
        change(root);

        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        LicenseConfiguration.SaveFormatted(path, document);
        PermissionUtils.SetAccessToAllFileInFolderForAllUsers(ScpConfigPathDirectory);
    }
}
