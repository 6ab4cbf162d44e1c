using System.Diagnostics;
using System.Reflection;
using System.Globalization;
using System.Xml;

namespace MELVENIX.One.Licensing.Thales;

/// <summary>
/// Public API facade for license configuration.
/// The configuration is persisted to an XML configuration file.
/// </summary>
public class LicenseConfiguration
{
    private bool _localDirectoriesOnly;
    private string _product;
    private Version _version = new Version(0, 0, 0, 0);
    private MELVENIX.One.Licensing.Thales.Enums.LicenseMode _licenceMode = MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Unknown;

    /// <summary>
    /// The priority-ordered list of license modes to try.
    /// Index 0 = highest priority. When set, this is the single source of truth for license mode priority.
    /// </summary>
    public List<MELVENIX.One.Licensing.Thales.Enums.LicenseMode> LicenceModes { get; set; } = new List<MELVENIX.One.Licensing.Thales.Enums.LicenseMode>();

    /// <summary>
    /// Canonical priority order used by OrderModesByPriority when no custom order is specified.
    /// </summary>
    private static readonly MELVENIX.One.Licensing.Thales.Enums.LicenseMode[] CanonicalModeOrder = new[]
    {
        MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Lease,
        MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Network,
        MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Cloud,
        MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Standalone
    };

    /// <summary>
    /// Sets the license mode and maintains LicenceModes for backward compatibility.
    /// Getter returns highest-priority mode from LicenceModes, or _licenceMode fallback.
    /// </summary>
    public MELVENIX.One.Licensing.Thales.Enums.LicenseMode LicenceMode
    {
        // An empty LicenceModes list falls back to the last value given to the setter. A non-empty
        // list always wins, even if the setter was used earlier.
        get => LicenceModes.Count > 0
            ? LicenceModes[0]
            : _licenceMode;
        set
        {
            _licenceMode = value;
            // Assigning a single mode discards any multi-mode priority list. StoreLicenseMode
            // skips the assignment when the mode is unchanged so that a configured list survives.
            LicenceModes = new List<MELVENIX.One.Licensing.Thales.Enums.LicenseMode> { value };
            // Lease mode clears all network servers through the NetworkServer setter, because an
            // empty value produces an empty list.
            if (value == Enums.LicenseMode.Lease) NetworkServer = "";
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether logging to <see cref="LogFilePath"/> is enabled.
    /// </summary>
    public bool LoggingEnabled { get; set; } = false;

    /// <summary>
    /// Gets or sets a value indicating whether to write diagnostic logs from the underlying Sentinel LDK
    /// licensing library to the normal license log file.
    /// </summary>
    public bool ThalesLoggingEnabled { get; set; } = false;

    /// <summary>
    /// Gets or sets configured license log level
    /// </summary>
    public MELVENIX.One.Licensing.Thales.Enums.LogLevel LogLevel { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to write log messages to the console.
    /// Only visible when debugging.
    /// Useful for debugging or when running in a console application.
    /// </summary>
    public bool LogToConsole { get; set; } = false;

    /// <summary>
    /// Gets or sets the license file path.
    /// </summary>
    /// <remarks>Used only when LMode is set to <c>Standalone</c></remarks>
    public string LicenseFilePath { get; set; } = "";

    /// <summary>
    /// Gets or sets the configured license log file path.
    /// </summary>
    /// <remarks>Empty or null value results in a file called <c>license.log</c> being written to the user's local application data\Thales\LDK\Logs folder where is likely to run into permission issues.</remarks>
    public string LogFilePath { get; set; } = "";

    /// <summary>
    /// Gets or sets log file retention in days. Default is 10 days. 0 or lower will disable any log file cleanup. The oldest file will be deleted first.
    /// </summary>
    public int LogFileRetentionDays { get; set; } = 10;

    /// <summary>
    /// Gets or sets maximum number of log files to retain. Default is 10. 0 or lower will disable. The oldest file will be deleted first.
    /// </summary>
    public int MaxLogFileCount { get; set; } = 10;

    /// <summary>
    /// Gets or sets maximum log file size in megabytes. Default is 5. 0 or lower will disable. File will be archived with a timestamp.
    /// </summary>
    public int MaxLogFileSizeMb { get; set; } = 5;

    /// <summary>
    /// Gets or sets the primary license network server. Returns the first server from <see cref="NetworkServers"/>.
    /// Setting this replaces all entries in <see cref="NetworkServers"/> with the single value.
    /// </summary>
    /// <remarks>This value is ignored when LMode is set to <c>Standalone</c> or <c>Cloud</c></remarks>
    public string NetworkServer
    {
        // Reads only the first entry. The remaining servers in NetworkServers are kept.
        get => NetworkServers.Count > 0 ? NetworkServers[0] : "";
        // Null or empty clears the list. Any other value replaces every server with just this one,
        // for example ["a","b"] becomes ["c"].
        set => NetworkServers = string.IsNullOrEmpty(value)
            ? new List<string>()
            : new List<string> { value };
    }

    /// <summary>
    /// Gets or sets the ordered list of license network servers. Tried in order until one responds.
    /// </summary>
    public List<string> NetworkServers { get; set; } = new List<string>();

    /// <summary>
    /// Gets or sets the license network port.
    /// </summary>
    public int NetworkServerPort { get; set; } = 5093;

    /// <summary>
    /// Gets a value indicating whether to display available products and extensions within GUI
    /// </summary>
    public bool DisplayProductsAndExtensions { get; private set; } = false;

    /// <summary>
    /// Gets a value indicating whether only a single product can be selected at any one time.
    /// </summary>
    public bool MutuallyExclusiveProductSelection { get; private set; } = false;

    /// <summary>
    /// Gets a value indicating whether user can set log level from the UI of a product.
    /// </summary>
    public bool DisplayLogToConsoleOption { get; private set; } = false;

    /// <summary>
    /// Gets or sets a value indicating whether licenses can be activated using the network license manager.
    /// </summary>
    public bool AllowActivationUsingNetworkServer { get; private set; } = false;

    /// <summary>
    /// Gets or sets a value indicating whether activation of license using access key is allowed.
    /// </summary>
    public bool AllowActivationUsingAccessKey { get; private set; } = false;

    /// <summary>
    /// Gets or sets the "My MELVENIX Marine - Software & Licences" URL used for license support.
    /// Optional. If configured, it overrides the built-in default in the License Manager UI.
    /// </summary>
    public string MyMELVENIXSoftwareLicenseSupport { get; private set; }

    /// <summary>
    /// True / False
    /// Gets a value indicating whether the advanced view should be hidden or not
    /// </summary>
    public bool HideAdvancedView { get; private set; }

    /// <summary>
    /// Bypasses the ICMP ping check when evaluating whether a license server host is reachable.
    /// </summary>
    /// <remarks>
    /// Enable for research or lab environments where the license server is firewalled in a way that
    /// blocks ping but still exposes the licensing service port. Defaults to <c>false</c>.
    /// Most production setups should leave this <c>false</c>.
    /// </remarks>
    public bool DisablePingCheck { get; set; } = false;

    /// <summary>
    /// When product is selected or acquiring license by access key, this parameter can be used to factor in the availability of extensions (features).
    /// Default is <c>false</c>
    /// </summary>
    public bool CheckAllFeaturesForProductAvailability { get; set; } = false;

    /// <summary>
    /// When displaying the products (in general), sorting can be done by name.
    /// Default is <c>false</c>
    /// </summary>
    public bool SortProductListByName { get; set; } = false;

    /// <summary>
    /// Read from the file and defaults to AllAvailable. FromEMS enables the key-based product
    /// pruning in RemoveKeyFromProducts and RemoveProductsWithStaleKeys.
    /// </summary>
    public MELVENIX.One.Licensing.Thales.Enums.PopulateProductListMethod PopulateProductListMethod { get; private set; } = Enums.PopulateProductListMethod.AllAvailable;

    /// <summary>
    /// Gets a value indicating whether the product list is sourced from an External Management Service (EMS).
    /// When true, call <see cref="LicenceManagerWrapper.RefreshProductKeysAsync"/> after populating from the EMS
    /// to refresh product keys before licensing. False by default.
    /// </summary>
    public bool IsFromEMSMode => PopulateProductListMethod == Enums.PopulateProductListMethod.FromEMS;

    /// <summary>
    /// Days before a product may be removed from FromEMS list if key(s) are no longer available.
    /// </summary>
    public const int DaysBetweenLicenceSynch = 1;

    /// <summary>
    /// Maximum exponential back-off for Sentinel LDK RTE login attempts.
    /// Default is 30000.
    /// </summary>
    public int MaxRetryDelayMs { get; set; } = 30000;

    /// <summary>
    /// Maximum retry count for Sentinel LDK RTE LM_RESOURCE_BUSY / LM_NO_SERVER_SUPPORT / LM_DEMO_MULTIUSER_DISABLED.
    /// Default is 3.
    /// </summary>
    public int MaxLoginRetry { get; set; } = 3;

    /// <summary>
    /// Maximum retry count for transient Sentinel LDK RTE login internal errors such as LM_DAEMON_DOWN.
    /// Default is 3.
    /// </summary>
    public int MaxLoginInternalErrorRetry { get; set; } = 3;

    /// <summary>
    /// List of Network detected or check in products.
    /// </summary>
    public List<Product> Products { get; private set; } = new List<Product>();

    /// <summary>
    /// List of entitlements
    /// </summary>
    public List<string> Entitlements { get; private set; } = new List<string>();

    /// <summary>
    /// Stores descriptions for product keys saved from EMS.
    /// </summary>
    public Dictionary<string, string> KeyDescriptions { get; private set; } = new Dictionary<string, string>();

    /// <summary>
    /// The description of the product
    /// </summary>
    public string Description { get; private set; } = "";

    /// <summary>
    /// The information to help user with back end service.
    /// This information is typically email address, phone number, usernames or passwords.
    /// </summary>
    public string LicenceActivationText { get; private set; } = "";

    /// <summary>
    /// The icon of the product
    /// </summary>
    public string ProductIcon { get; private set; } = "";

    /// <summary>
    /// The date of last licence synchronization
    /// </summary>
    public DateTime LastLicenceSynch { get; set; } = CommonConstants.UnixEpoch;

    /// <summary>
    /// Polling interval used while a product is waiting for EMSTerminal to complete license synchronization.
    /// </summary>
    public int LicenseSyncPollIntervalSeconds { get; set; } = 10;

    /// <summary>
    /// Indicates whether the language selection bar is visible across the License Manager UI.
    /// Default is true. Can be overridden by the --skiplangbar command line argument.
    /// </summary>
    public bool DisplayLanguageBar { get; private set; } = true;

    /// <summary>
    /// Initializes a new instance of the LicenseConfiguration class
    /// </summary>
    /// <param name="product">Deprecated: product name of the product to be licensed.</param>
    /// <param name="localDirectoriesOnly">Whether to only search the local directories for the configuration file.</param>
    public LicenseConfiguration(string product, bool localDirectoriesOnly = false)
    {
        _localDirectoriesOnly = localDirectoriesOnly;
        _product = product;
        // The file path is resolved before Upgrade runs. If Upgrade creates a global copy, this
        // variable still points where the lookup found a file at this moment.
        var configurationFile = GetConfigurationFile();

        if (!localDirectoriesOnly)
        {
            // Upgrade must run before the final load. It loads files several times and leaves the
            // properties in an intermediate state that the next line replaces.
            Upgrade(); // Check for updates to config file and merge changes
        }

        LoadConfiguration(configurationFile);
    }

    /// <summary>
    /// Checks for upgrading of the configuration file in different locations and merges changes if any
    /// </summary>
    public void Upgrade()
    {
        LicenseLogger.LicenseLog.Information("Upgrading configuration file");

        // Upgrade is public, so the local-only check is repeated here even though the constructor
        // already skips the call in that mode.
        if (_localDirectoriesOnly)
            return;

        // get the local configuration file
        var localConfigurationFile = GetLocalConfigurationFile();
        if (!File.Exists(localConfigurationFile))
        {
            LicenseLogger.LicenseLog.Debug(
                "[Upgrading] local configuration file not found.");
            return; // no local configuration file, no merging needed
        }

        // check if there is a global configuration file
        var globalConfigurationFile = GetGlobalConfigurationFile();
        if (!File.Exists(globalConfigurationFile))
        {
            LicenseLogger.LicenseLog.Debug(
                "[Upgrading] global configuration file not found.");

            // copy the local configuration file to the global directory
            globalConfigurationFile = CreateGlobalConfigFileFromLocalFile(localConfigurationFile);
        }

        // load the global configuration file so that we can determine what the version of the configuration is
        // but first create a backup of configuration in case need to restore
        LoadConfiguration(globalConfigurationFile);

        // Snapshot of the user-editable settings from the global file, taken before the local file
        // is loaded over the same properties. The lists are copied with ToList so the next load
        // cannot alias them.
        var version = _version;
        var licenceMode = LicenceMode;
        var licenceModes = LicenceModes.ToList();
        var entitlements = Entitlements.ToList();
        var licenseFilePath = LicenseFilePath;
        var logFilePath = LogFilePath;
        var logLevel = LogLevel;
        var networkServers = NetworkServers.ToList();
        var networkServerPort = NetworkServerPort;
        var logToConsole = LogToConsole;
        var loggingEnabled = LoggingEnabled;
        var logFileRetentionDays = LogFileRetentionDays;
        var maxLogFileCount = MaxLogFileCount;
        var maxLogFileSizeMb = MaxLogFileSizeMb;
        var disablePingCheck = DisablePingCheck;
        var maxRetryDelayMs = MaxRetryDelayMs;
        var maxLoginRetry = MaxLoginRetry;
        var maxLoginInternalErrorRetry = MaxLoginInternalErrorRetry;
        var licenceActivationText = LicenceActivationText;
        // ToDictionary throws if two products in the global file share a Name, so names must be
        // unique there. Only the Disabled flag is carried across per product.
        var productStates = Products.Select(p => new { p.Name, p.Disabled }).ToDictionary(p => p.Name, p => p.Disabled);

        // now load the local configuration file so that we can compare the version
        LoadConfiguration(localConfigurationFile);

        // is local configuration version newer than global? If so, merge the local configuration into the global configuration
        if (_version is not null && _version.CompareTo(version) > 0)
        {
            LicenseLogger.LicenseLog.Debug(
                $"[Upgrading] local configuration file is newer than global configuration file. ({_version} > {version})");
            // The local file supplies the new structure, such as products, flags and version. The
            // global settings captured above are written back over it so user choices survive the
            // upgrade.
            LicenceModes = licenceModes;
            Entitlements.Clear();
            Entitlements.AddRange(entitlements);
            LicenseFilePath = licenseFilePath;
            LogFilePath = logFilePath;
            LogLevel = logLevel;
            NetworkServers = networkServers;
            NetworkServerPort = networkServerPort;
            LogToConsole = logToConsole;
            LoggingEnabled = loggingEnabled;
            LogFileRetentionDays = logFileRetentionDays;
            MaxLogFileCount = maxLogFileCount;
            MaxLogFileSizeMb = maxLogFileSizeMb;
            DisablePingCheck = disablePingCheck;
            MaxRetryDelayMs = maxRetryDelayMs;
            MaxLoginRetry = maxLoginRetry;
            MaxLoginInternalErrorRetry = maxLoginInternalErrorRetry;
            LicenceActivationText = licenceActivationText;
            // Products that exist only in the local file keep their local Disabled value. Products
            // that exist only in the global file are dropped on save because SaveProducts removes
            // nodes not in Products.
            foreach (var product in Products)
            {
                if (productStates.TryGetValue(product.Name, out var disabled))
                    product.Disabled = disabled;
            }

            // Saving into the global file loads it first, so elements this class does not know
            // about are kept.
            SaveConfiguration(globalConfigurationFile);
        }
        else
        {
            // restore global configuration file
            LoadConfiguration(globalConfigurationFile);
        }

        // set permissions to make sure that all users can read/write the configuration file
        PermissionUtils.SetAccessToAllFileInFolderForAllUsers(ScpConfigFileUtils.ScpConfigPathDirectory);
    }

    // Creates the global config file and copies the template xml signature file from the local folder if it exists
    private static string CreateGlobalConfigFileFromLocalFile(string localConfigFile)
    {
        var globalConfigurationDirectory = GetGlobalConfigDirectory();

        // copy the local configuration file to the global directory
        string result;
        var globalConfigFile = Path.Combine(globalConfigurationDirectory, Path.GetFileName(localConfigFile));
        File.Copy(localConfigFile, globalConfigFile);
        result = globalConfigFile;

        // Also copy the melvenix signature file if it exists in any of the three known locations: global, local, or LicenseManager folder.
        var globalSignatureFile = Path.Combine(globalConfigurationDirectory, "sntlcloudp_configuration_dnvas.xml");
        // An existing global signature file is never overwritten. Otherwise the local folder is
        // copied first, then the LicenseManager folder.
        if (!File.Exists(globalSignatureFile))
        {
            // global signature file not found. Check local folder.
            var localSignatureFile = Path.Combine(GetLocalConfigDirectory(), "sntlcloudp_configuration_dnvas.xml");
            if (File.Exists(localSignatureFile))
            {
                File.Copy(localSignatureFile, globalSignatureFile);
            }
            else
            {
                // local signature file not found. Check LicenseManager folder.
                localSignatureFile = Path.Combine(GetLocalLicenseManagerDirectory(), "sntlcloudp_configuration_dnvas.xml");
                if (File.Exists(localSignatureFile))
                {
                    File.Copy(localSignatureFile, globalSignatureFile);
                }
            }
        }

        return result;
    }

    // Helper to set or create a node value
    private void SetOrCreateNodeValue(XmlDocument configurationDocument, string path, string value)
    {
        // The path is used both as an XPath suffix and as an element name. Only a single child
        // name directly under the root works, never a nested path.
        var root = configurationDocument.SelectSingleNode("LicenceManagerConfiguration");
        var node = configurationDocument.SelectSingleNode("LicenceManagerConfiguration/" + path);
        if (node is null)
        {
            node = configurationDocument.CreateNode(XmlNodeType.Element, path, "");
            // If the root element is missing, the new node is never attached and the value is
            // silently lost.
            root?.AppendChild(node);
        }
        node.InnerText = value;
    }

    private static void SetOrCreateCollectionNode(XmlDocument configurationDocument, string parentName, string childName, IEnumerable<string> values)
    {
        var root = configurationDocument.SelectSingleNode("LicenceManagerConfiguration");
        if (root is null) return;

        var parentNode = configurationDocument.SelectSingleNode("LicenceManagerConfiguration/" + parentName);
        if (parentNode is not null)
        {
            // RemoveAll also drops the parent's attributes, and then the children are rebuilt from
            // the values. An empty sequence leaves an empty element.
            parentNode.RemoveAll();
        }
        else
        {
            parentNode = configurationDocument.CreateElement(parentName);
            root.AppendChild(parentNode);
        }

        foreach (var val in values)
        {
            var childNode = configurationDocument.CreateElement(childName);
            childNode.InnerText = val;
            parentNode.AppendChild(childNode);
        }
    }

    private void SaveNetworkServersWithDescriptions(XmlDocument configurationDocument)
    {
        var root = configurationDocument.SelectSingleNode("LicenceManagerConfiguration");
        if (root is null)
            return;

        var parentNode = configurationDocument.SelectSingleNode("LicenceManagerConfiguration/LicenseNetworkServers");
        if (parentNode is not null)
        {
            parentNode.RemoveAll();
        }
        else
        {
            parentNode = configurationDocument.CreateElement("LicenseNetworkServers");
            root.AppendChild(parentNode);
        }

        foreach (var server in NetworkServers)
        {
            var serverNode = configurationDocument.CreateElement("Server");
            serverNode.InnerText = server;
            // Server descriptions share KeyDescriptions with entitlement descriptions. A server
            // name that equals an entitlement id gets that same description.
            if (KeyDescriptions.TryGetValue(server, out var description) && !string.IsNullOrEmpty(description))
            {
                serverNode.SetAttribute("Description", description);
            }
            parentNode.AppendChild(serverNode);
        }
    }


    /// <summary>
    /// Saves the current state of the configuration to a file on disk. If the file does not already exist it will be created.
    /// </summary>
    /// <param name="configFile">The name of the file to write the configuration to.  If not supplied (or blank) then use the standard file path.</param>
    public void SaveConfiguration(string configFile = "")
    {
        LicenseLogger.LicenseLog.Information("Saving configuration file");
        LicenseLogger.LicenseLog.Debug("Configuration file path: {configFile}", configFile);

        // load the configuration file first so that no details are removed
        if (string.IsNullOrEmpty(configFile))
        {
            configFile = GetConfigurationFile();
            LicenseLogger.LicenseLog.Debug("Configuration file path: {configFile}", configFile);
        }

        var configurationDocument = new XmlDocument
        {
            PreserveWhitespace = false
        };
        // The existing file is loaded and then edited node by node, so elements and attributes
        // this class does not write are preserved. Load throws if the file is missing.
        configurationDocument.Load(configFile);

        SetOrCreateNodeValue(configurationDocument, "Description", Description);
        SetOrCreateNodeValue(configurationDocument, "LicenceActivationText", LicenceActivationText);
        SetOrCreateNodeValue(configurationDocument, "ProductIcon", ProductIcon);
        SetOrCreateNodeValue(configurationDocument, "Version", _version?.ToString() ?? "0.0.0.0");
        // LicenceMode is still written for readers that only know the single-mode element. Its
        // value is the first entry of LicenceModes.
        SetOrCreateNodeValue(configurationDocument, "LicenceMode", LicenceMode.ToString());
        SetOrCreateCollectionNode(configurationDocument, "LicenceModes", "Mode", LicenceModes.Select(m => m.ToString()));
        SetOrCreateNodeValue(configurationDocument, "LicenseFilePath", LicenseFilePath);
        // Only the first server goes to the legacy element. The full ordered list is written by
        // the next call.
        SetOrCreateNodeValue(configurationDocument, "LicenseNetworkServer", NetworkServer);
        SaveNetworkServersWithDescriptions(configurationDocument);
        SetOrCreateNodeValue(configurationDocument, "LicenseNetworkServerPort", NetworkServerPort.ToString());
        SetOrCreateNodeValue(configurationDocument, "LicenseLogPath", LogFilePath);
        SetOrCreateNodeValue(configurationDocument, "LoggingEnabled", LoggingEnabled.ToString());
        SetOrCreateNodeValue(configurationDocument, "ThalesLoggingEnabled", ThalesLoggingEnabled.ToString());
        SetOrCreateNodeValue(configurationDocument, "LicenseLogLevel", LogLevel.ToString());
        SetOrCreateNodeValue(configurationDocument, "LogToConsole", LogToConsole.ToString());
        SetOrCreateNodeValue(configurationDocument, "LogFileRetentionDays", LogFileRetentionDays.ToString());
        SetOrCreateNodeValue(configurationDocument, "MaxLogFileCount", MaxLogFileCount.ToString());
        SetOrCreateNodeValue(configurationDocument, "MaxLogFileSizeMb", MaxLogFileSizeMb.ToString());
        SetOrCreateNodeValue(configurationDocument, "MutuallyExclusiveProductSelection", MutuallyExclusiveProductSelection.ToString());
        SetOrCreateNodeValue(configurationDocument, "DisplayProductsAndExtensions", DisplayProductsAndExtensions.ToString());
        SetOrCreateNodeValue(configurationDocument, "DisplayLogToConsole", DisplayLogToConsoleOption.ToString());
        SetOrCreateNodeValue(configurationDocument, "AllowActivationUsingNetworkServer", AllowActivationUsingNetworkServer.ToString());
        SetOrCreateNodeValue(configurationDocument, "AllowActivationUsingAccessKey", AllowActivationUsingAccessKey.ToString());
        SetOrCreateNodeValue(configurationDocument, "LicenceSupportUrl", MyMELVENIXSoftwareLicenseSupport);
        SetOrCreateNodeValue(configurationDocument, "HideAdvancedView", HideAdvancedView.ToString());
        SetOrCreateNodeValue(configurationDocument, "DisablePingCheck", DisablePingCheck.ToString());
        SetOrCreateNodeValue(configurationDocument, "CheckAllFeaturesForProductAvailability", CheckAllFeaturesForProductAvailability.ToString());
        SetOrCreateNodeValue(configurationDocument, "MaxRetryDelayMs", MaxRetryDelayMs.ToString());
        SetOrCreateNodeValue(configurationDocument, "MaxLoginRetry", MaxLoginRetry.ToString());
        SetOrCreateNodeValue(configurationDocument, "MaxLoginInternalErrorRetry", MaxLoginInternalErrorRetry.ToString());
        SetOrCreateNodeValue(configurationDocument, "SortProductListByName", SortProductListByName.ToString());
        SetOrCreateNodeValue(configurationDocument, "PopulateProductListMethod", PopulateProductListMethod.ToString());
        // This is the same day-month-year format that LoadConfiguration accepts. The invariant
        // culture keeps the digits and separators independent of the machine locale.
        SetOrCreateNodeValue(configurationDocument, "LastLicenceSynch", LastLicenceSynch.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture));
        SetOrCreateNodeValue(configurationDocument, "LicenseSyncPollIntervalSeconds", LicenseSyncPollIntervalSeconds.ToString(CultureInfo.InvariantCulture));
        SetOrCreateNodeValue(configurationDocument, "DisplayLanguageBar", DisplayLanguageBar.ToString());

        // Products and entitlements are written last because they are keyed collections, not
        // single values.
        SaveProducts(configurationDocument);
        SaveEntitlements(configurationDocument);

        SaveFormatted(configFile, configurationDocument);

        LicenseLogger.LicenseLog.Debug("Configuration file saved");

        // set permissions to make sure that all users can read/write the configuration file
        LicenseLogger.LicenseLog.Debug("Setting permissions to allow access to any user");
        // Permissions are applied to the whole shared configuration folder after every save, not
        // just to this file.
        PermissionUtils.SetAccessToAllFileInFolderForAllUsers(ScpConfigFileUtils.ScpConfigPathDirectory);
    }

    private void SaveProducts(XmlDocument configurationDocument)
    {
        var root = configurationDocument.SelectSingleNode("LicenceManagerConfiguration");

        // Collect all existing Product nodes in one pass to avoid repeated O(n) scans per product.
        var existingProductNodes = root?.ChildNodes.Cast<XmlNode>()
            .Where(n => n.Name == "Product")
            .ToList();

        foreach (var product in Products)
        {
            // Existing product nodes are matched by the exact text of their Name child, which is
            // case-sensitive. A product whose name changed case gets a new node and the old one is
            // removed below.
            var existingProductNode = existingProductNodes?
                .FirstOrDefault(p => p.ChildNodes.Cast<XmlNode>().FirstOrDefault(n => n.Name == "Name")?.InnerText == product.Name);
            if (existingProductNode is null)
            {
                existingProductNode = configurationDocument.CreateNode(XmlNodeType.Element, "Product", "");
                root?.AppendChild(existingProductNode);
            }

            // Attribute and child values are written on every save, so values edited by hand in
            // the file for a listed product are overwritten.
            AddOrUpdateAttribute(configurationDocument, existingProductNode, "Extension", product.IsExtension);
            AddOrUpdateAttribute(configurationDocument, existingProductNode, "CanDisable", product.CanDisable);
            AddOrUpdateAttribute(configurationDocument, existingProductNode, "DependentProducts", product.DependentProducts);
            AddOrUpdateAttribute(configurationDocument, existingProductNode, "index", product.Index);

            AddOrUpdateChildNode(configurationDocument, existingProductNode, "Disabled", product.Disabled);
            AddOrUpdateChildNode(configurationDocument, existingProductNode, "AssociatedEntitlementId", product.AssociatedEntitlementId);
            AddOrUpdateChildNode(configurationDocument, existingProductNode, "AssociatedProductKey", product.AssociatedProductKey);
            AddOrUpdateChildNode(configurationDocument, existingProductNode, "Name", product.Name);
            AddOrUpdateChildNode(configurationDocument, existingProductNode, "DisplayName", product.DisplayName);
            AddOrUpdateChildNode(configurationDocument, existingProductNode, "Icon", product.IconPath);
            // An empty FeatureNames array is written as "". It reads back as a one-element array
            // holding "".
            AddOrUpdateChildNode(configurationDocument, existingProductNode, "FeatureNames", string.Join(";", product.FeatureNames));
            SaveProductKeys(configurationDocument, existingProductNode, product);
        }

        // remove existing product nodes that are not in the current list of products
        foreach (var productNode in existingProductNodes ?? new List<XmlNode>())
        {
            // Nodes collected before the loop are checked against the current Products. Nodes
            // created during this save are not in that list and are never removed here.
            if (!Products.Any(p => p.Name == productNode.ChildNodes.Cast<XmlNode>().FirstOrDefault(n => n.Name == "Name")?.InnerText))
            {
                root?.RemoveChild(productNode);
            }
        }
    }

    private static void SaveProductKeys(XmlDocument configurationDocument, XmlNode productNode, Product product)
    {
        var existingIncluded = productNode.ChildNodes.Cast<XmlNode>().FirstOrDefault(n => n.Name == "IncludedWithTheseKeys");
        if (existingIncluded is not null)
        {
            // The key list is rebuilt from scratch each time. An empty list removes the element
            // entirely instead of writing an empty one.
            productNode.RemoveChild(existingIncluded);
        }

        if (product.IncludedWithTheseKeys.Count == 0)
        {
            return;
        }

        var includedNode = configurationDocument.CreateElement("IncludedWithTheseKeys");
        foreach (var key in product.IncludedWithTheseKeys)
        {
            var keyNode = configurationDocument.CreateElement("IncludedWithThisKey");
            keyNode.InnerText = key;
            includedNode.AppendChild(keyNode);
        }

        productNode.AppendChild(includedNode);
    }

    private void SaveEntitlements(XmlDocument configurationDocument)
    {
        var root = configurationDocument.SelectSingleNode("LicenceManagerConfiguration");
        var existingEntitlements = configurationDocument.SelectSingleNode("LicenceManagerConfiguration/Entitlements");
        // The old node is removed and a new one appended, so Entitlements always ends up as the
        // last child of the root.
        if (existingEntitlements is not null && root is not null)
        {
            // remove existing entitlements
            root.RemoveChild(existingEntitlements);
        }

        // always save empty entitlements node so that it can be appended to
        existingEntitlements = configurationDocument.CreateNode(XmlNodeType.Element, "Entitlements", "");
        root?.AppendChild(existingEntitlements);

        foreach (var entitlement in Entitlements)
        {
            // Empty ids are skipped, so they never round-trip even though
            // LoadEntitlementsAndDescriptions keeps them.
            if (!string.IsNullOrEmpty(entitlement))
            {
                var node = configurationDocument.CreateElement("Entitlement");
                node.InnerText = entitlement;
                if (KeyDescriptions.TryGetValue(entitlement, out var desc) && !string.IsNullOrEmpty(desc))
                {
                    node.SetAttribute("Description", desc);
                }
                existingEntitlements?.AppendChild(node);
            }
        }
    }

    private void AddOrUpdateChildNode(XmlDocument configurationDocument, XmlNode productNode, string childNode, object nodeValue)
    {
        // check if child node already exists
        var productChildNode = productNode?.ChildNodes.Cast<XmlNode>().FirstOrDefault(XmlNode => XmlNode.Name.Equals(childNode));
        if (productChildNode is null)
        {
            productChildNode = configurationDocument.CreateNode(System.Xml.XmlNodeType.Element, childNode, "");
            productNode?.AppendChild(productChildNode);
        }
        // A null value writes an empty element, not a missing one.
        productChildNode.InnerText = nodeValue?.ToString() ?? "";
    }

    private void AddOrUpdateAttribute(XmlDocument configurationDocument, XmlNode? productNode, string attributeName, object attributeValue)
    {
        // The attribute name is matched case-insensitively, so an existing "extension" attribute
        // is updated instead of a second "Extension" being added.
        var attribute = productNode?.Attributes?.Cast<XmlAttribute>().FirstOrDefault(a => a.Name.ToLower() == attributeName.ToLower());

        if (attribute is null)
        {
            attribute = configurationDocument.CreateAttribute(attributeName);
            productNode?.Attributes?.Append(attribute);
        }

        // attributeValue must not be null, because ToString is called on it directly. Callers pass
        // bools, ints and strings.
        attribute.Value = attributeValue.ToString();
    }

    /// <summary>
    /// Enables or disables a specific product
    /// </summary>
    /// <param name="product">The name of the product to either enable or disable</param>
    /// <param name="state">True to disable false to enable</param>
    /// <exception cref="Exception">Thrown if product not found</exception>
    private void SetProductDisabledStatus(string product, bool state)
    {
        // The product name match is case-sensitive, unlike AddOrCorrectProduct, which ignores
        // case.
        var thisProduct = Products.FirstOrDefault(p => p.Name.Equals(product));
        if (thisProduct is null)
        {
            throw new Exception($"Could not find product {product}");
        }
        thisProduct.Disabled = state;

        // Every state change saves immediately. No batching is done, so each call rereads and
        // rewrites the file.
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Disables a specific product
    /// </summary>
    /// <param name="product">The name of the product to disable</param>
    /// <exception cref="Exception">Thrown if product not found</exception>
    public void DisableProduct(string product) => SetProductDisabledStatus(product, true);

    /// <summary>
    /// Enables a specific product
    /// </summary>
    /// <param name="product">The name of the product to enable</param>
    /// <exception cref="Exception">Thrown if product not found</exception>
    public void EnableProduct(string product) => SetProductDisabledStatus(product, false);

    /// <summary>
    /// Clears the product key in the configuration file associated with a product
    /// </summary>
    /// <param name="product">The name of the product to clear any saved product key for</param>
    /// <exception cref="Exception">Thrown if product not found</exception>
    public void ClearAssociatedProductKey(string product)
    {
        var thisProduct = Products.FirstOrDefault(p => p.Name.Equals(product));
        if (thisProduct is null)
        {
            throw new Exception($"Could not find product {product}");
        }
        thisProduct.AssociatedProductKey = "";
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Stores the product key in the configuration file associated with a product
    /// </summary>
    /// <param name="product">The name of the product to store the product key for</param>
    /// <param name="productKey">The product key to store for the product</param>
    /// <exception cref="Exception">Thrown if product not found</exception>
    public void StoreAssociatedProductKey(string product, string productKey)
    {
        var thisProduct = Products.FirstOrDefault(p => p.Name.Equals(product));
        if (thisProduct is null)
        {
            throw new Exception($"Could not find product {product}");
        }
        thisProduct.AssociatedProductKey = productKey;
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Stores the entitlement id in the configuration file associated with a product
    /// </summary>
    /// <param name="product">The name of the product to store the entitlement id for</param>
    /// <param name="entitlementId">The entitlement id to store for the product</param>
    /// <exception cref="Exception">Thrown if product not found</exception>
    public void StoreAssociatedEntitlementId(string product, string entitlementId)
    {
        var thisProduct = Products.FirstOrDefault(p => p.Name.Equals(product));
        if (thisProduct is null)
        {
            throw new Exception($"Could not find product {product}");
        }

        thisProduct.AssociatedEntitlementId = entitlementId;
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Finds an existing product by name and returns it, or creates a new one.
    /// Always returns a fresh object instance so feature changes are visible downstream.
    /// If an existing product is found and feature names have changed, the entry is replaced
    /// with one carrying the corrected feature names.
    /// </summary>
    public Product AddOrCorrectProduct(
        string name,
        string displayName,
        IReadOnlyList<string> featureNames,
        string iconPath = "default.png",
        bool canDisable = true,
        bool isExtension = false)
    {
        // Case-insensitive: callers may alter the casing of an existing product's Name.
        // A strict match would create a duplicate entry alongside the original.
        var existing = Products.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

        // An unchanged feature list returns the same instance. A different list, including a
        // different order, creates a replacement object.
        if (existing is not null && existing.FeatureNames.SequenceEqual(featureNames))
        {
            return existing;
        }

        // Product not found or features changed — remove old entry and create a fresh one.
        if (existing is null)
        {
            var created = new Product
            {
                Index = Products.Count,
                Name = name,
                DisplayName = displayName,
                IconPath = iconPath,
                FeatureNames = featureNames.ToArray(),
                CanDisable = canDisable,
                IsExtension = isExtension,
                DependentProducts = ""
            };
            Products.Add(created);
            LicenseLogger.LicenseLog.Debug("Created product entry for '{name}' with feature(s): {features}", name, string.Join(", ", featureNames));
            return created;
        }
        else
        {
            // The replacement is appended at the end of the list but keeps the old Index, so the
            // original order returns on the next load, which sorts by Index.
            Products.Remove(existing);
            var corrected = new Product
            {
                Index = existing.Index,
                Name = existing.Name,
                DisplayName = existing.DisplayName,
                IconPath = existing.IconPath,
                FeatureNames = featureNames.ToArray(),
                Disabled = existing.Disabled,
                CanDisable = existing.CanDisable,
                IsExtension = existing.IsExtension,
                AssociatedEntitlementId = existing.AssociatedEntitlementId,
                AssociatedProductKey = existing.AssociatedProductKey,
                DependentProducts = existing.DependentProducts,
                IncludedWithTheseKeys = existing.IncludedWithTheseKeys
            };
            Products.Add(corrected);
            LicenseLogger.LicenseLog.Debug("Corrected feature names for product '{name}' to: {features}", name, string.Join(", ", featureNames));
            return corrected;
        }
    }

    /// <summary>
    /// Clears all associated entitlement ids in the configuration file that are currently stored for products
    /// </summary>
    public void ClearAllAssociatedEntitlementIds()
    {
        foreach (var product in Products)
        {
            product.AssociatedEntitlementId = "";
        }
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Clears all associated product keys in the configuration file that are currently stored for products
    /// </summary>
    public void ClearAllAssociatedProductKeys()
    {
        foreach (var product in Products)
        {
            product.AssociatedProductKey = "";
        }
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Clears the entitlement id in the configuration file associated with a product
    /// </summary>
    /// <param name="product">The name of the product to clear any saved entitlement id for</param>
    /// <exception cref="Exception">Thrown if product not found</exception>
    public void ClearAssociatedEntitlementId(string product)
    {
        var thisProduct = Products.FirstOrDefault(p => p.Name.Equals(product));
        if (thisProduct is null)
        {
            throw new Exception($"Could not find product {product}");
        }

        thisProduct.AssociatedEntitlementId = "";
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Appends an Entitlement/activation id to the saved provisioning set when it's not already present
    /// (case-insensitive). Persists to the configuration file.
    /// </summary>
    /// <param name="entitlementId">The ID to store.</param>
    public void StoreEntitlementId(string entitlementId)
    {
        if (string.IsNullOrEmpty(entitlementId))
        {
            return;
        }

        // The duplicate check ignores case, so "ABC" is not added when "abc" exists. Nothing is
        // saved when the id is already present.
        if (!Entitlements.Contains(entitlementId, StringComparer.OrdinalIgnoreCase))
        {
            Entitlements.Add(entitlementId);
            SaveConfiguration(GetConfigurationFile());
        }
    }

    /// <summary>
    /// Stores the description associated with a product key in the configuration file. Used by
    /// FromEMS mode to surface a friendly label for EMS-supplied keys in the UI dropdown.
    /// </summary>
    /// <param name="key">The product key.</param>
    /// <param name="description">A human-readable description, or empty to clear.</param>
    public void StoreKeyDescription(string key, string description)
    {
        if (string.IsNullOrWhiteSpace(key))
        {
            return;
        }

        // A null description is stored as "". Empty descriptions are not written to the file, so
        // they disappear after a reload.
        KeyDescriptions[key] = description ?? "";
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Returns the description previously stored for a product key, or an empty string when no
    /// description has been recorded for that key.
    /// </summary>
    /// <param name="key">The product key.</param>
    public string GetKeyDescription(string key)
    {
        if (string.IsNullOrWhiteSpace(key))
        {
            return "";
        }

        return KeyDescriptions.TryGetValue(key, out var description) ? description : "";
    }

    /// <summary>
    /// Removes an Entitlement/activation id from the saved provisioning set if present
    /// (case-insensitive). Persists to the configuration file. Used by the FromEMS sync to drop
    /// stale keys that are no longer offered by our back-office (e.g. because the EMS has been
    /// pointed at a different entitlement). Returns true when an entry was actually removed.
    /// </summary>
    /// <param name="entitlementId">The ID to remove.</param>
    public bool RemoveEntitlementId(string entitlementId)
    {
        if (string.IsNullOrWhiteSpace(entitlementId))
        {
            return false;
        }

        // Every case variant is removed, for example "Key1" and "KEY1" both go for "key1". The
        // matches are collected first because the list cannot change while it is enumerated.
        var matches = Entitlements.Where(id => string.Equals(id, entitlementId, StringComparison.OrdinalIgnoreCase)).ToArray();
        if (matches.Length == 0)
        {
            return false;
        }

        foreach (var match in matches)
        {
            Entitlements.Remove(match);
        }

        SaveConfiguration(GetConfigurationFile());
        LicenseLogger.LicenseLog.Information("Removed entitlement {entitlementId} from configuration", entitlementId);
        return true;
    }

    /// <summary>
    /// Removes a product key from every product's IncludedWithTheseKeys list (case-insensitive).
    /// In FromEMS mode, products left without keys are removed (except the activation validation product).
    /// Persists to the configuration file.
    /// Used by RefreshProductKeysAsync to clean stale keys after a successful sync.
    /// </summary>
    /// <param name="key">The product key to remove from all IncludedWithTheseKeys lists.</param>
    public void RemoveKeyFromProducts(string key)
    {
        if (string.IsNullOrWhiteSpace(key))
        {
            return;
        }

        var productsToRemove = new List<Product>();
        foreach (var product in Products)
        {
            // The key is removed from every product regardless of mode. Product removal below
            // applies only in FromEMS mode.
            product.IncludedWithTheseKeys.RemoveAll(includedKey =>
                string.Equals(includedKey, key, StringComparison.OrdinalIgnoreCase));

            if (ShouldRemoveProductAfterKeyRemoval(product))
            {
                productsToRemove.Add(product);
            }
        }

        if (productsToRemove.Count > 0)
        {
            foreach (var product in productsToRemove)
            {
                Products.Remove(product);
                LicenseLogger.LicenseLog.Information(
                    "Removed product {ProductName} from configuration — no remaining keys in FromEMS mode",
                    product.Name);
            }
        }

        // The file is saved even when no key or product was affected.
        SaveConfiguration(GetConfigurationFile());
    }

    private bool ShouldRemoveProductAfterKeyRemoval(Product product)
    {
        if (PopulateProductListMethod != Enums.PopulateProductListMethod.FromEMS
            || product.IncludedWithTheseKeys.Count != 0
            || product.Name == "ACTIVATION_VALIDATION")
            return false;

        return true;
    }

    /// <summary>
    /// Removes products from storage when ALL their associated keys are no longer in the active Entitlements.
    /// Validation products are exempt from removal. Only applies in FromEMS mode.
    /// </summary>
    public void RemoveProductsWithStaleKeys()
    {
        if (PopulateProductListMethod != Enums.PopulateProductListMethod.FromEMS)
            return;

        var activeEntitlements = new HashSet<string>(Entitlements, StringComparer.OrdinalIgnoreCase);

        // Products with no keys at all are kept, and so is any product with at least one key still
        // active. For example, keys {A,B} with active {b} keep the product because the match
        // ignores case.
        var productsToRemove = Products
            .Where(p => p.Name != "ACTIVATION_VALIDATION"
                     && p.IncludedWithTheseKeys.Count > 0
                     && !p.IncludedWithTheseKeys.Any(k => activeEntitlements.Contains(k)))
            .ToList();

        if (productsToRemove.Count == 0)
        {
            return;
        }

        foreach (var product in productsToRemove)
        {
            Products.Remove(product);
            LicenseLogger.LicenseLog.Information(
                "Removed product {ProductName} from configuration — all associated keys are stale",
                product.Name);
        }

        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Clears all entries in the Entitlements list in the configuration file
    /// </summary>
    public void ClearEntitlements()
    {
        Entitlements.Clear();
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Stores the license mode in the configuration file
    /// </summary>
    /// <param name="licenseMode">The license mode to store</param>
    public void StoreLicenseMode(Enums.LicenseMode licenseMode)
    {
        // The comparison is against the highest-priority mode. When they match, the setter is
        // skipped so the full LicenceModes list and the servers are kept.
        if (licenseMode != LicenceMode)
            LicenceMode = licenseMode;
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Stores the network server in the configuration file
    /// </summary>
    /// <param name="networkServer">The network server to store</param>
    public void StoreNetworkServer(string networkServer)
    {
        NetworkServer = networkServer;
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Stores the network server port in the configuration file
    /// </summary>
    /// <param name="networkServerPort">The network server port to store</param>
    public void StoreNetworkServerPort(int networkServerPort)
    {
        NetworkServerPort = networkServerPort;
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Stores the license file path in the configuration file
    /// </summary>
    /// <param name="licenseFilePath">The license file path to store</param>
    public void StoreLicenseFilePath(string licenseFilePath)
    {
        LicenseFilePath = licenseFilePath;
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Stores the log file path in the configuration file
    /// </summary>
    /// <param name="logFilePath">The log file path to store</param>
    public void StoreLogFilePath(string logFilePath)
    {
        LogFilePath = logFilePath;
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Stores the license log level in the configuration file
    /// </summary>
    /// <param name="logLevel">The license log level to store</param>
    public void StoreLogLevel(string logLevel)
    {
        // The parse is case-insensitive, so "warning" matches Warning. Unparseable text keeps the
        // current level but the file is still saved.
        if (Enum.TryParse(logLevel, true, out MELVENIX.One.Licensing.Thales.Enums.LogLevel parsedLogLevel))
        {
            LogLevel = parsedLogLevel;
        }
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Stores the license log level in the configuration file
    /// </summary>
    /// <param name="logLevel">The license log level to store</param>
    public void StoreLogLevel(MELVENIX.One.Licensing.Thales.Enums.LogLevel logLevel)
    {
        LogLevel = logLevel;
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Stores the log file retention in days in the configuration file
    /// </summary>
    /// <param name="retentionDays">The number of days to retention log files for</param>
    public void StoreLogFileRetentionDays(int retentionDays)
    {
        LogFileRetentionDays = retentionDays;
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Stores the maximum log file count in the configuration file
    /// </summary>
    /// <param name="maxFileCount">The maximum number of log files to retain</param>
    public void StoreMaxLogFileCount(int maxFileCount)
    {
        MaxLogFileCount = maxFileCount;
        SaveConfiguration(GetConfigurationFile());
    }

    /// <summary>
    /// Calls the License Manager to get the user to activate a license for the product.
    /// </summary>
    /// <param name="adminMode">When <c>true</c>, the License Manager shows all activation options (including Network and Standalone).
    /// When <c>false</c>, some options are hidden.</param>
    /// <param name="language">The preferred language for the dialog (e.g. en-GB, fr-FR).</param>
    /// <param name="errorMessage">The error message to display to the user</param>
    /// <param name="versionSLA">The version SLA.</param>
    /// <param name="versionLabel">The product label (used by the License Manager UI and to locate product config).</param>
    /// <param name="runtimeState">The .NET runtime used to launch the License Manager executable.</param>
    /// <param name="showLanguageBar">Whether to show the language selection bar. Ignored if --skiplangbar is already passed.</param>
    /// <param name="addKey">An optional respond-to-Access-Key code. When set, the License Manager starts at the Access Key dialog pre-filled with this code.</param>
    public void InvokeLicenseManager(bool adminMode = false, string language = "", string errorMessage = "", string versionSLA = "", string versionLabel = "", MELVENIX.One.Licensing.Thales.Enums.RuntimeState runtimeState = MELVENIX.One.Licensing.Thales.Enums.RuntimeState.Undefined, bool showLanguageBar = true, string addKey = "")
    {
        // Use the product name that was passed to the licence API (e.g. from the InvokeLicense parameter)
        // so that it's not the entry assembly filename that's passed to the license manager
        Process.Start(GenerateProcessStartInfoForLicenseManager(_product, adminMode, language, errorMessage, versionSLA, versionLabel, runtimeState, showLanguageBar, addKey));
    }

    /// <summary>
    /// Static, parameterized variant of <see cref="InvokeLicenseManager"/> for tooling that doesn't
    /// have a <see cref="LicenseConfiguration"/> instance bound to a product (e.g. the LMTools UI,
    /// CLI activation flows) but still wants to launch the License Manager.
    /// </summary>
    /// <param name="product">The product name, e.g. <c>ExampleProduct</c>.</param>
    /// <param name="adminMode">When <c>true</c>, the License Manager shows all activation options (including Network and Standalone).
    /// When <c>false</c>, some options are hidden.</param>
    /// <param name="language">The preferred language for the dialog (e.g. en-GB, fr-FR).</param>
    /// <param name="errorMessage">The error message to display to the user.</param>
    /// <param name="versionSLA">The version SLA.</param>
    /// <param name="versionLabel">The product label (used by the License Manager UI and to locate product config).</param>
    /// <param name="runtimeState">The .NET runtime used to launch the License Manager executable.</param>
    /// <param name="showLanguageBar">Whether to show the language selection bar. Ignored if --skiplangbar is already passed.</param>
    /// <param name="addKey">An optional respond-to-Access-Key code. When set, the License Manager starts at the Access Key dialog pre-filled with this code.</param>
    public static void InvokeLicenseManager(string product, bool adminMode = false, string language = "", string errorMessage = "", string versionSLA = "", string versionLabel = "", MELVENIX.One.Licensing.Thales.Enums.RuntimeState runtimeState = MELVENIX.One.Licensing.Thales.Enums.RuntimeState.Undefined, bool showLanguageBar = true, string addKey = "")
    {
        Process.Start(GenerateProcessStartInfoForLicenseManager(product, adminMode, language, errorMessage, versionSLA, versionLabel, runtimeState, showLanguageBar, addKey));
    }

    internal static string GetLicenceManagerPathToExe(string assemblyDirectory, MELVENIX.One.Licensing.Thales.Enums.RuntimeState runtimeState)
    {
        const string LicenseManagerExecutable = "MELVENIX.One.Licensing.Thales.LicenceManager.Desktop.exe";
        var licenceManagerDirectory = Path.Combine(assemblyDirectory, "LicenseManager");

        var pathToExe = "";

        // Use runtime state to determine which .exe to use
        if (runtimeState == Enums.RuntimeState.Net80)
        {
            // Use .NET 8.0 version
            pathToExe = Path.Combine(licenceManagerDirectory, "net8.0", LicenseManagerExecutable);
        }
        else if (runtimeState == Enums.RuntimeState.Net80Windows)
        {
            // Use .NET 8.0-windows version
            pathToExe = Path.Combine(licenceManagerDirectory, "net8.0-windows", LicenseManagerExecutable);
        }
        else if (runtimeState == Enums.RuntimeState.Undefined || runtimeState == Enums.RuntimeState.Search)
        {
            // Search for appropriate .exe
            pathToExe = Path.Combine(licenceManagerDirectory, LicenseManagerExecutable);

            // If not found and Search mode, check subdirectories
            if (runtimeState == Enums.RuntimeState.Search && Directory.Exists(licenceManagerDirectory) && !File.Exists(pathToExe))
            {
                // Search for any subdirectory
                var subdirExe = Directory.GetFiles(licenceManagerDirectory, LicenseManagerExecutable, SearchOption.AllDirectories).FirstOrDefault();
                if (subdirExe is not null)
                {
                    pathToExe = subdirExe;
                }
            }
        }

        return pathToExe;
    }

    private static ProcessStartInfo GenerateProcessStartInfoForLicenseManager(string product, bool adminMode = false, string language = "", string errorMessage = "", string versionSLA = "", string versionLabel = "", MELVENIX.One.Licensing.Thales.Enums.RuntimeState runtimeState = MELVENIX.One.Licensing.Thales.Enums.RuntimeState.Undefined, bool showLanguageBar = true, string addKey = "")
    {
        var entryAssembly = Assembly.GetEntryAssembly();
        if (entryAssembly is null)
        {
            throw new Exception("Unable to find entry assembly. Cannot get details to launch licence manager");
        }

        var path = Path.GetDirectoryName(entryAssembly.Location);
        if (path is null)
        {
            throw new Exception("Unable to find assembly directory. Cannot get details to launch licence manager");
        }

        // Every ".dll" in the path is replaced. For example, C:\App\Tool.dll becomes
        // C:\App\Tool.exe.
        var appExecutablePath = entryAssembly.Location.Replace(".dll", ".exe");

        return GenerateProcessStartInfoForLicenseManagerCore(product, appExecutablePath, path, adminMode, language, errorMessage, versionSLA, versionLabel, runtimeState, showLanguageBar, addKey: addKey);
    }

    /// <summary>
    /// Core version of GenerateProcessStartInfoForLicenseManager that accepts explicit path information.
    /// </summary>
    internal static ProcessStartInfo GenerateProcessStartInfoForLicenseManagerCore(string product, string executableBeingLicensed, string assemblyDirectory, bool adminMode = false, string language = "", string errorMessage = "", string versionSLA = "", string versionLabel = "", MELVENIX.One.Licensing.Thales.Enums.RuntimeState runtimeState = MELVENIX.One.Licensing.Thales.Enums.RuntimeState.Undefined, bool showLanguageBar = true, bool defaultScpPath = false, string addKey = "")
    {
        var exe = GetLicenceManagerPathToExe(assemblyDirectory, runtimeState);

        // The arguments are joined with single spaces. Product, language, version and key values
        // must not contain spaces, because only the application path and error message are quoted.
        var parameters = new List<string>
        {
            "--product",
            product,
            "--applicationPath",
            "\"" + executableBeingLicensed + "\""
        };

        if (!string.IsNullOrEmpty(language)) parameters.AddRange(["--language", language]);
        if (adminMode) parameters.Add("--adminMode");
        // The message is wrapped in quotes, so it must not contain a double quote itself or the
        // argument splitting breaks.
        if (!string.IsNullOrEmpty(errorMessage)) parameters.AddRange(["--errorMessage", "\"" + errorMessage + "\""]);
        if (!string.IsNullOrEmpty(versionSLA)) parameters.AddRange(["--versionSLA", versionSLA]);
        if (!string.IsNullOrEmpty(versionLabel)) parameters.AddRange(["--versionLabel", versionLabel]);
        if (!showLanguageBar) parameters.Add("--skiplangbar");
        if (defaultScpPath) parameters.Add("--defaultscppath");
        if (!string.IsNullOrEmpty(addKey)) parameters.AddRange(["--addKey", addKey]);

        // Output is redirected but never read here. CreateNoWindow applies to the child's console,
        // not to the manager's own windows.
        return new ProcessStartInfo
        {
            FileName = exe,
            Arguments = string.Join(" ", parameters),
            CreateNoWindow = true,
            UseShellExecute = false,
            RedirectStandardError = true,
            RedirectStandardOutput = true,
            WindowStyle = ProcessWindowStyle.Normal
        };
    }

    /// <summary>
    /// Save the XML to disk, making it human readable for other applications to change
    /// </summary>
    /// <param name="configFile"></param>
    /// <param name="configurationDocument"></param>
    internal static void SaveFormatted(string configFile, XmlDocument configurationDocument)
    {
        // Two-space indent and CRLF line endings give a predictable layout for people who edit the
        // file by hand. Replace normalises line breaks inside text nodes to CRLF as well.
        var settings = new XmlWriterSettings
        {
            Indent = true,
            IndentChars = "  ",           // 2 spaces
            NewLineChars = "\r\n",         // predictable
            NewLineHandling = NewLineHandling.Replace
        };

        // The writer is disposed right after saving so the file handle is released before
        // permissions are changed.
        using (var writer = XmlWriter.Create(configFile, settings))
        {
            configurationDocument.Save(writer);
        }
    }

    private void LoadConfiguration(string configFile)
    {
        LicenseLogger.LicenseLog.Debug("Loading configuration file {configFile}", configFile);
        var document = new XmlDocument();

        if (string.IsNullOrEmpty(configFile))
        {
            // An empty path comes from GetConfigurationFile when no directory held a file. It is
            // reported as a FileError instead of letting XmlDocument.Load fail.
            LicenseLogger.Log.Error("Configuration file path is empty. No configuration loaded");
            throw new LicensingException("Configuration file path is empty. No configuration loaded", LicensingErrorCode.FileError);
        }
        else if (!File.Exists(configFile))
        {
            var message = "File does not exist: '" + configFile + "'";
            LicenseLogger.Log.Error(message);
            throw new LicensingException(message, LicensingErrorCode.FileError);
        }

        document.Load(configFile);

        var licenceModeText = document.SelectSingleNode("LicenceManagerConfiguration/LicenceMode")?.InnerText;
        // LicenceMode is the only element whose absence throws. Every other setting falls back to
        // a default.
        if (licenceModeText is null) throw new Exception("LicenseMode not found in configuration file");

        // Both checks are needed because Enum.TryParse accepts any numeric text, so "42" parses
        // but is not a named member. Either failure becomes Unknown rather than throwing.
        if (!Enum.TryParse<Enums.LicenseMode>(licenceModeText, true, out var parsedMode) || !Enum.IsDefined(typeof(Enums.LicenseMode), parsedMode))
        {
            LicenseLogger.Log.Warning("Unrecognized LicenceMode '{licenceModeText}' in configuration file, defaulting to Unknown", licenceModeText);
            parsedMode = MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Unknown;
        }

        // This goes through the LicenceMode setter, which replaces LicenceModes with a one-item
        // list and clears the servers for Lease. LoadLicenceModes and LoadNetworkServers run after
        // it and overwrite both, so neither effect of the setter survives a load.
        LicenceMode = parsedMode;

        // The modes must be resolved before LoadNetworkServers and
        // EnsureNetworkModeIfServersExist. That step adds Network to, or removes it from, the list
        // built here.
        LoadLicenceModes(document, parsedMode);

        var productNodes = document.SelectNodes("LicenceManagerConfiguration/Product");
        // A missing or non-numeric index attribute becomes 0 because of the "0" fallback. Any
        // other non-numeric text makes int.Parse throw and aborts the whole load. Products are
        // then sorted by Index, not by their order in the file.
        Products = productNodes?.OfType<XmlNode>().Select((XmlNode? licenseNode) =>
        {
            var attributes = licenseNode?.Attributes?.Cast<XmlAttribute>().ToList() ?? new List<XmlAttribute>();
            var nodes = licenseNode?.ChildNodes.Cast<XmlNode>().ToList() ?? new List<XmlNode>();
            var includedNode = nodes.FirstOrDefault(n => n.Name == "IncludedWithTheseKeys");
            var includedKeys = includedNode?.ChildNodes.Cast<XmlNode>()
                .Where(n => n.Name == "IncludedWithThisKey")
                .Select(n => n.InnerText)
                .Where(k => !string.IsNullOrEmpty(k))
                .ToList() ?? new List<string>();
            return new Product
            {
                Name = GetNodeValue(nodes, "Name"),
                DisplayName = GetNodeValue(nodes, "DisplayName"),
                IconPath = GetNodeValue(nodes, "Icon"),
                FeatureNames = GetNodeValue(nodes, "FeatureNames").Split(";"),
                Disabled = GetNodeValue(nodes, "Disabled").ToLower() == "true",
                AssociatedEntitlementId = GetNodeValue(nodes, "AssociatedEntitlementId"),
                AssociatedProductKey = GetNodeValue(nodes, "AssociatedProductKey"),
                IncludedWithTheseKeys = includedKeys,
                Index = int.Parse(attributes.FirstOrDefault(a => a.Name == "index")?.Value ?? "0"),
                IsExtension = attributes.Any(a => a.Name.ToLower() == "extension" && a.Value.ToLower() == "true"),
                DependentProducts = attributes.FirstOrDefault(n => n.Name.Equals("DependentProducts"))?.InnerText ?? "",
                CanDisable = attributes.Any(a => a.Name.ToLower() == "candisable" && a.Value.ToLower() == "true"),
            };
        }).OrderBy(p => p.Index).ToList() ?? new List<Product>();

        // This replaces Entitlements and clears KeyDescriptions. LoadNetworkServers, called next,
        // then adds server descriptions into the same dictionary, so the call order must stay.
        LoadEntitlementsAndDescriptions(document);

        LoadNetworkServers(document);
        // This runs only after both LicenceModes and NetworkServers have been loaded, because it
        // reads both. Moving it earlier would test the servers left over from a previous load.
        EnsureNetworkModeIfServersExist();

        var networkPortText = GetNodeValueFromPath(document, "LicenceManagerConfiguration/LicenseNetworkServerPort");
        // Port text that is missing or not an integer falls back to 5093, matching the property
        // default.
        NetworkServerPort = int.TryParse(networkPortText, out var port) ? port : 5093;

        LicenseFilePath = GetNodeValueFromPath(document, "LicenceManagerConfiguration/LicenseFilePath");

        LogFilePath = GetNodeValueFromPath(document, "LicenceManagerConfiguration/LicenseLogPath");

        LogToConsole = GetNodeValueFromPath(document, "LicenceManagerConfiguration/LogToConsole").ToLower() == "true";

        LoggingEnabled = GetNodeValueFromPath(document, "LicenceManagerConfiguration/LoggingEnabled").ToLower() == "true";

        ThalesLoggingEnabled = GetNodeValueFromPath(document, "LicenceManagerConfiguration/ThalesLoggingEnabled").ToLower() == "true";

        var logFileRetentionText = GetNodeValueFromPath(document, "LicenceManagerConfiguration/LogFileRetentionDays");
        LogFileRetentionDays = int.TryParse(logFileRetentionText, out var logFileRetentionDays) ? logFileRetentionDays : 10;

        var maxLogFileCountText = GetNodeValueFromPath(document, "LicenceManagerConfiguration/MaxLogFileCount");
        MaxLogFileCount = int.TryParse(maxLogFileCountText, out var maxLogFileCount) ? maxLogFileCount : 10;

        var maxLogFileSizeMbText = GetNodeValueFromPath(document, "LicenceManagerConfiguration/MaxLogFileSizeMb");
        MaxLogFileSizeMb = int.TryParse(maxLogFileSizeMbText, out var maxLogFileSizeMb) ? maxLogFileSizeMb : 5;

        Description = GetNodeValueFromPath(document, "LicenceManagerConfiguration/Description");

        LicenceActivationText = GetNodeValueFromPath(document, "LicenceManagerConfiguration/LicenceActivationText");

        ProductIcon = GetNodeValueFromPath(document, "LicenceManagerConfiguration/ProductIcon");

        DisplayProductsAndExtensions = GetNodeValueFromPath(document, "LicenceManagerConfiguration/DisplayProductsAndExtensions").ToLower() == "true";

        MutuallyExclusiveProductSelection = GetNodeValueFromPath(document, "LicenceManagerConfiguration/MutuallyExclusiveProductSelection").ToLower() == "true";

        DisplayLogToConsoleOption = GetNodeValueFromPath(document, "LicenceManagerConfiguration/DisplayLogToConsole").ToLower() == "true";

        AllowActivationUsingNetworkServer = GetNodeValueFromPath(document, "LicenceManagerConfiguration/AllowActivationUsingNetworkServer").ToLower() == "true";

        AllowActivationUsingAccessKey = GetNodeValueFromPath(document, "LicenceManagerConfiguration/AllowActivationUsingAccessKey").ToLower() == "true";

        MyMELVENIXSoftwareLicenseSupport = GetNodeValueFromPath(document, "LicenceManagerConfiguration/LicenceSupportUrl");

        HideAdvancedView = GetNodeValueFromPath(document, "LicenceManagerConfiguration/HideAdvancedView").ToLower() == "true";

        DisablePingCheck = GetNodeValueFromPath(document, "LicenceManagerConfiguration/DisablePingCheck").ToLower() == "true";

        CheckAllFeaturesForProductAvailability = GetNodeValueFromPath(document, "LicenceManagerConfiguration/CheckAllFeaturesForProductAvailability").ToLower() == "true";

        var maxRetryDelayText = GetNodeValueFromPath(document, "LicenceManagerConfiguration/MaxRetryDelayMs");
        MaxRetryDelayMs = int.TryParse(maxRetryDelayText, out var maxRetryDelayMs) ? maxRetryDelayMs : 30000;

        var maxLoginRetryText = GetNodeValueFromPath(document, "LicenceManagerConfiguration/MaxLoginRetry");
        MaxLoginRetry = int.TryParse(maxLoginRetryText, out var maxLoginRetry) ? maxLoginRetry : 3;

        var maxLoginInternalErrorRetryText = GetNodeValueFromPath(document, "LicenceManagerConfiguration/MaxLoginInternalErrorRetry");
        // The fallback here is 6, while the property initialiser is 3. A file without this element
        // therefore loads as 6.
        MaxLoginInternalErrorRetry = int.TryParse(maxLoginInternalErrorRetryText, out var maxLoginInternalErrorRetry) ? maxLoginInternalErrorRetry : 6;

        SortProductListByName = GetNodeValueFromPath(document, "LicenceManagerConfiguration/SortProductListByName").ToLower() == "true";

        var populateProductListMethodText = GetNodeValueFromPath(document, "LicenceManagerConfiguration/PopulateProductListMethod");
        // The parse is case-insensitive. Unknown text, or an absent element, gives AllAvailable.
        PopulateProductListMethod = Enum.TryParse<Enums.PopulateProductListMethod>(populateProductListMethodText, true, out var parsedMethod) ? parsedMethod : Enums.PopulateProductListMethod.AllAvailable;

        var lastLicenceSynchText = GetNodeValueFromPath(document, "LicenceManagerConfiguration/LastLicenceSynch");
        // The date must be exactly day-month-year with two-digit day and month and dashes, which
        // is the format SaveConfiguration writes. Any other form leaves LastLicenceSynch
        // unchanged.
        if (!string.IsNullOrEmpty(lastLicenceSynchText)
            && DateTime.TryParseExact(lastLicenceSynchText, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var lastLicenceSynch))
        {
            LastLicenceSynch = MakeSureDateIsNotInTheFuture(lastLicenceSynch); // ensure that the date is not in the future as this is rare but can happen due to clock issues on the server or client
        }

        // Zero, negative, or non-numeric values give 10 seconds, so a poll interval can never be
        // 0.
        LicenseSyncPollIntervalSeconds = GetPositiveIntegerOrDefault(document, "LicenceManagerConfiguration/LicenseSyncPollIntervalSeconds", 10);

        // The log level is read only when a log path is configured. Otherwise LogLevel keeps its
        // current value. With a path set, a missing or unparseable level becomes Debug.
        if (!string.IsNullOrEmpty(LogFilePath))
        {
            var logLevel = document.SelectSingleNode("LicenceManagerConfiguration/LicenseLogLevel");
            LogLevel = MELVENIX.One.Licensing.Thales.Enums.LogLevel.Debug;
            if (Enum.TryParse<Enums.LogLevel>(logLevel?.InnerText, true, out var parsedLogLevel))
            {
                LogLevel = parsedLogLevel;
            }
        }

        var versionString = document.SelectSingleNode("LicenceManagerConfiguration/Version")?.InnerText;
        // Text that does not parse as a version, such as "abc", resets the version to 0.0.0.0.
        // Text like "2.1" parses as 2.1 with the build and revision undefined.
        if (!string.IsNullOrEmpty(versionString) && !Version.TryParse(versionString, out _version))
        {
            _version = new Version(0, 0, 0, 0);
        }

        var displayLanguageBarText = GetNodeValueFromPath(document, "LicenceManagerConfiguration/DisplayLanguageBar");
        // A missing element keeps the current value, which is initially true. Only a present value
        // other than "true" turns the bar off.
        if (!string.IsNullOrEmpty(displayLanguageBarText))
        {
            DisplayLanguageBar = displayLanguageBarText.ToLower() == "true";
        }
    }

    private static int GetPositiveIntegerOrDefault(XmlDocument configurationDocument, string path, int defaultValue)
    {
        var value = GetNodeValueFromPath(configurationDocument, path);
        // The value must parse as an invariant-culture integer above 0, otherwise the default is
        // used. For example, "0" or "-5" gives 10.
        return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed) && parsed > 0
            ? parsed
            : defaultValue;
    }

    private void LoadLicenceModes(XmlDocument configurationDocument, Enums.LicenseMode parsedMode)
    {
        var licenceModesNode = configurationDocument.SelectSingleNode("LicenceManagerConfiguration/LicenceModes");

        if (licenceModesNode is null)
        {
            // LicenceModes element missing entirely — default to LicenceMode as single-element list
            LicenceModes = new List<MELVENIX.One.Licensing.Thales.Enums.LicenseMode> { LicenceMode };
            return;
        }

        // Try child elements first: <LicenceModes><Mode>Standalone</Mode><Mode>Network</Mode></LicenceModes>
        var modeChildren = licenceModesNode.SelectNodes("Mode");
        if (modeChildren is not null && modeChildren.Count > 0)
        {
            // Entries that are blank or that do not name a defined mode are dropped one by one,
            // not all at once.
            LicenceModes = modeChildren.OfType<XmlNode>()
                .Select(n => n.InnerText?.Trim())
                .Where(s => !string.IsNullOrEmpty(s))
                .Select(s =>
                {
                    if (!Enum.TryParse<Enums.LicenseMode>(s, true, out var m) || !Enum.IsDefined(typeof(Enums.LicenseMode), m))
                        return (Enums.LicenseMode?)null;
                    return m;
                })
                .Where(m => m.HasValue)
                .Select(m => m!.Value)
                .ToList();
        }
        else
        {
            // Semicolon-delimited fallback: <LicenceModes>Standalone;Network</LicenceModes>
            var licenceModesText = licenceModesNode.InnerText;
            // This is the same filtering as for child elements. For example, "Standalone;
            // ;Bogus;Network" gives [Standalone, Network].
            LicenceModes = licenceModesText.Split(';')
                .Select(s => s.Trim())
                .Where(s => !string.IsNullOrEmpty(s))
                .Select(s =>
                {
                    if (!Enum.TryParse<Enums.LicenseMode>(s, true, out var m) || !Enum.IsDefined(typeof(Enums.LicenseMode), m))
                        return (Enums.LicenseMode?)null;
                    return m;
                })
                .Where(m => m.HasValue)
                .Select(m => m!.Value)
                .ToList();
        }

        // Migration: strip sentinel mode and default to empty if no valid modes parsed
        LicenceModes = ValidateLicenseModes(LicenceModes);

        HandleFallbackLicenseMode(parsedMode, licenceModesNode);
    }

    private void HandleFallbackLicenseMode(Enums.LicenseMode parsedMode, XmlNode licenceModesNode)
    {
        if (LicenceModes.Count == 0)
        {
            // LicenceModes exists but empty/unparseable — fall back to LicenceMode
            LicenseLogger.Log.Warning("LicenceModes element found but no valid modes parsed from '{licenceModesText}', falling back to single LicenceMode", licenceModesNode.InnerText);
            LicenceModes = new List<MELVENIX.One.Licensing.Thales.Enums.LicenseMode> { parsedMode };
        }
        else if (LicenceModes.Count == 1 && LicenceModes.FirstOrDefault() == Enums.LicenseMode.Unset && parsedMode != Enums.LicenseMode.Unset && parsedMode != Enums.LicenseMode.Unknown)
        {
            // LicenceModes is just the Unset sentinel but LicenceMode has a real mode — LicenceMode wins
            LicenseLogger.Log.Information("LicenceModes is only Unset, but LicenceMode is set to {licenceMode}. Using LicenceMode as fallback source of truth.", parsedMode);
            LicenceModes = new List<MELVENIX.One.Licensing.Thales.Enums.LicenseMode> { parsedMode };
        }
        else
        {
            LicenseLogger.Log.Information("Multi-mode licensing configured with modes: {modes}", string.Join(", ", LicenceModes));
        }
    }

    private void LoadEntitlementsAndDescriptions(XmlDocument configurationDocument)
    {
        var entitlementsNode = configurationDocument.SelectSingleNode("LicenceManagerConfiguration/Entitlements");
        var entitlementNodes = entitlementsNode?.ChildNodes.Cast<XmlNode>();
        // Empty entitlement texts are kept in the list here, although SaveEntitlements skips them.
        Entitlements = entitlementNodes?.Select(e => e.InnerText ?? string.Empty).ToList() ?? new List<string>();
        KeyDescriptions.Clear();

        if (entitlementNodes is null) return;
        foreach (var node in entitlementNodes)
        {
            var description = node.Attributes?["Description"]?.Value;
            if (!string.IsNullOrEmpty(description) && !string.IsNullOrEmpty(node.InnerText))
            {
                // A repeated id overwrites the earlier description, so the last one in the file
                // wins.
                KeyDescriptions[node.InnerText] = description;
            }
        }
    }
    private void LoadNetworkServers(XmlDocument configurationDocument)
    {
        var serversNode = configurationDocument.SelectSingleNode("LicenceManagerConfiguration/LicenseNetworkServers");

        if (serversNode is null)
        {
            // Element missing entirely — use legacy LicenseNetworkServer
            var legacyServer = GetNodeValueFromPath(configurationDocument, "LicenceManagerConfiguration/LicenseNetworkServer");
            NetworkServers = !string.IsNullOrEmpty(legacyServer)
                ? new List<string> { legacyServer }
                : new List<string>();
            return;
        }

        // Try child elements first: <LicenseNetworkServers><Server>host</Server></LicenseNetworkServers>
        var serverChildren = serversNode.SelectNodes("Server");
        if (serverChildren is not null && serverChildren.Count > 0)
        {
            // Server names are trimmed. Descriptions are keyed by the trimmed name so that
            // SaveNetworkServersWithDescriptions finds them.
            NetworkServers = serverChildren.OfType<XmlNode>()
                .Select(n => n.InnerText?.Trim())
                .Where(s => !string.IsNullOrEmpty(s))
                .ToList();

            foreach (XmlNode node in serverChildren)
            {
                var description = node.Attributes?["Description"]?.Value;
                if (!string.IsNullOrEmpty(description) && !string.IsNullOrEmpty(node.InnerText))
                {
                    KeyDescriptions[node.InnerText.Trim()] = description;
                }
            }
        }
        else
        {
            // Semicolon-delimited fallback: <LicenseNetworkServers>host1;host2</LicenseNetworkServers>
            var serversText = serversNode.InnerText;
            // The semicolon form carries no descriptions. For example, "host1; host2;" gives
            // [host1, host2].
            NetworkServers = serversText.Split(';')
                .Select(s => s.Trim())
                .Where(s => !string.IsNullOrEmpty(s))
                .ToList();
        }

        if (NetworkServers.Count == 0)
        {
            // Element found but parsed to nothing — fall back to legacy LicenseNetworkServer
            LicenseLogger.Log.Warning("LicenseNetworkServers element found but no valid servers parsed from '{networkServersText}', falling back to single LicenseNetworkServer", serversNode.InnerText);
            var legacyServer = GetNodeValueFromPath(configurationDocument, "LicenceManagerConfiguration/LicenseNetworkServer");
            // This is the same legacy fallback as a missing element, so an empty
            // LicenseNetworkServers element never hides the old single-server value.
            NetworkServers = !string.IsNullOrEmpty(legacyServer)
                ? new List<string> { legacyServer }
                : new List<string>();
        }
        else
        {
            LicenseLogger.Log.Information("Multi-server licensing configured with servers: {servers}", string.Join(", ", NetworkServers));
        }
    }

    /// <summary>
    /// Reorders a license mode list by canonical priority (Lease > Network > Cloud > Standalone).
    /// If the list already matches canonical order, it's returned unchanged.
    /// </summary>
    public static List<MELVENIX.One.Licensing.Thales.Enums.LicenseMode> OrderModesByPriority(List<MELVENIX.One.Licensing.Thales.Enums.LicenseMode> modes)
    {
        // Validation runs first, so duplicates and sentinels never reach the ordering. A result of
        // one item, including the Unset fallback, returns without reordering.
        var result = ValidateLicenseModes(modes);
        if (result.Count <= 1) return result;

        var ordered = new List<MELVENIX.One.Licensing.Thales.Enums.LicenseMode>();

        // Example: [Standalone, Lease, Network] becomes [Lease, Network, Standalone].
        foreach (var mode in CanonicalModeOrder)
        {
            if (result.Contains(mode))
                ordered.Add(mode);
        }

        // Append any modes not in canonical list (future-proofing)
        foreach (var mode in result)
        {
            if (!ordered.Contains(mode))
                ordered.Add(mode);
        }

        return ordered;
    }

    /// <summary>
    /// Deduplicates, strips Unset/Unknown sentinels, and falls back to Unset if no valid modes remain.
    /// Internal so tests can target it without WinForms dependencies.
    /// </summary>
    internal static List<MELVENIX.One.Licensing.Thales.Enums.LicenseMode> ValidateLicenseModes(List<MELVENIX.One.Licensing.Thales.Enums.LicenseMode> modes)
    {
        // Distinct keeps the first occurrence. For example, [Unset, Cloud, Network, Cloud] becomes
        // [Cloud, Network]. An empty or all-sentinel list gives [Unset], so the result is never
        // empty.
        var result = modes.Distinct()
            .ToList()
            .Where(m => m != MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Unset && m != MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Unknown)
            .ToList();

        return result.Count > 0 ? result : new List<MELVENIX.One.Licensing.Thales.Enums.LicenseMode> { MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Unset };
    }

    /// <summary>
    /// Ensures Network is in LicenceModes if live network servers are configured.
    /// Call after BOTH LicenceModes and NetworkServers have been resolved (including EMS/VisualStudio overrides).
    /// </summary>
    public void EnsureNetworkModeIfServersExist()
    {
        // Servers named localhost in any case do not count as live. Example: ["localhost","srv1"]
        // has one live server.
        var liveServers = NetworkServers.Count(ns => ns.ToLower() != "localhost");
        if (liveServers > 0 && !LicenceModes.Contains(Enums.LicenseMode.Network))
        {
            LicenceModes.Add(Enums.LicenseMode.Network);
            // After adding Network, the list is reordered by canonical priority. Example:
            // [Standalone] becomes [Network, Standalone].
            LicenceModes = OrderModesByPriority(LicenceModes);
            LicenseLogger.Log.Information("Auto-added Network to LicenceModes because network servers are configured: {servers}", string.Join(", ", NetworkServers));
        }
        else if (NetworkServers.Count == 0 && LicenceModes.Contains(Enums.LicenseMode.Network))
        {
            LicenceModes.Remove(Enums.LicenseMode.Network);
            // The list never becomes empty. Removing the last mode leaves the Unset sentinel.
            if (LicenceModes.Count == 0)
                LicenceModes = new List<MELVENIX.One.Licensing.Thales.Enums.LicenseMode> { Enums.LicenseMode.Unset };

            LicenseLogger.Log.Information("Removed Network from LicenceModes because no network servers are configured");
        }
    }

    /// <summary>
    /// Checks if the last licence synch date is in the future.
    /// </summary>
    /// <returns>The Unix epoch if the date is in the future, otherwise the date itself.</returns>
    internal static DateTime MakeSureDateIsNotInTheFuture(DateTime lastSynchDate)
    {
        // The comparison is against UTC while the parsed date has unspecified kind. A date up to
        // the local offset ahead can still pass.
        if (lastSynchDate > DateTime.UtcNow)
        {
            return CommonConstants.UnixEpoch; // reset last synch to unix epoch if in the future
        }
        return lastSynchDate;
    }

    /// <summary>
    /// The element name match is exact and case-sensitive, and only the first match is used. A
    /// missing element gives "".
    /// </summary>
    internal static string GetNodeValue(List<XmlNode> nodes, string node) => nodes.FirstOrDefault(n => n.Name.Equals(node))?.InnerText ?? "";

    /// <summary>
    /// Missing elements read as "", so callers' parse fallbacks and "true" comparisons handle
    /// absence the same as empty text.
    /// </summary>
    internal static string GetNodeValueFromPath(XmlDocument document, string path) => document.SelectSingleNode(path)?.InnerText ?? "";

    internal static string FindConfigurationFileInAlternativeFolder(string configDirectory, string product, int maxLevels = 5)
    {
        const string LicenseFilesDirectoryName = "KeyLicenceFiles";
        var configFile = string.Empty;

        try
        {
            var searchDirectory = new DirectoryInfo(configDirectory);

            // Check up to maxLevels up the directory tree
            for (int level = 0; level < maxLevels && searchDirectory is not null; level++)
            {
                var licenseFilesDirectory = Path.Combine(searchDirectory.FullName, LicenseFilesDirectoryName);
                LicenseLogger.LicenseLog.Debug($"Searching for {LicenseFilesDirectoryName} at level {level + 1}: '{licenseFilesDirectory}'");

                if (Directory.Exists(licenseFilesDirectory))
                {
                    var fileNameOnly = CommonConstants.GetConfigurationFileName(product);
                    var configFilePath = Path.Combine(licenseFilesDirectory, fileNameOnly);
                    if (File.Exists(configFilePath))
                    {
                        LicenseLogger.LicenseLog.Debug($"Configuration file found in {LicenseFilesDirectoryName} directory at: '{configFilePath}'");
                        configFile = configFilePath;
                        break;
                    }
                    else
                    {
                        LicenseLogger.LicenseLog.Debug($"Configuration file not found in {LicenseFilesDirectoryName} directory at: '{configFilePath}'");
                        // Found the directory but no config file - stop searching
                        break;
                    }
                }

                searchDirectory = searchDirectory.Parent;
            }

            if (string.IsNullOrEmpty(configFile))
            {
                LicenseLogger.LicenseLog.Debug($"{LicenseFilesDirectoryName} directory not found after searching {maxLevels} levels up from '{configDirectory}'");
            }
        }
        catch (Exception ex)
        {
            LicenseLogger.LicenseLog.Error(ex, $"Error searching for configuration file in alternative folder. Starting directory: '{configDirectory}', Product: '{product}'");
            configFile = string.Empty;
        }

        return configFile;
    }

    internal static string GetGlobalConfigDirectory()
    {
        var defaultConfigPath = ScpConfigFileUtils.ScpConfigPathDirectory;
        // The configured value may be a file path ending in the signature file name. In that case
        // its folder is used.
        if (defaultConfigPath?.Contains("sntlcloudp_configuration_dnvas.xml") is true)
        {
            return new DirectoryInfo(defaultConfigPath)?.Parent?.FullName ?? "";
        }
        return defaultConfigPath ?? "";
    }
    /// <summary>
    /// Get the local config directory. This will be where the base application's executable is located.
    /// </summary>
    /// <returns></returns>
    private static string GetLocalConfigDirectory()
    {
        // Location is empty for single-file apps, so the process module path is tried next and
        // then the base directory.
        var exePath = Assembly.GetExecutingAssembly().Location;
        if (string.IsNullOrEmpty(exePath))
        {
            try
            {
                exePath = Process.GetCurrentProcess().MainModule?.FileName ?? string.Empty;
            }
            catch (Exception)
            {
                try
                {
                    return AppDomain.CurrentDomain.BaseDirectory;
                }
                catch (Exception)
                {
                    exePath = string.Empty;
                }
            }
        }
        return Path.GetDirectoryName(exePath) ?? "";
    }

    private static string GetLocalLicenseManagerDirectory()
    {
        return Path.Combine(GetLocalConfigDirectory(), "LicenseManager");
    }

    /// <summary>
    /// Returns the three known config directories: global (ProgramData Thales path),
    /// local (the directory containing the executing assembly), and the LicenseManager
    /// subdirectory the licence manager app probes for the config file it writes.
    /// </summary>
    public static (string Global, string Local, string LicenseManager) GetConfigDirectories() => (
        GetGlobalConfigDirectory(),
        GetLocalConfigDirectory(),
        GetLocalLicenseManagerDirectory()
    );

    internal static string FindConfigurationFileInDirectory(string configDirectory, string product)
    {
        if (string.IsNullOrEmpty(product))
        {
            LicenseLogger.LicenseLog.Debug("Product name not set. No configuration file searched for");
            return string.Empty;
        }

        if (string.IsNullOrEmpty(configDirectory) || !Directory.Exists(configDirectory))
        {
            LicenseLogger.LicenseLog.Debug($"Configuration directory {configDirectory} does not exist. No configuration file searched for");
            return string.Empty;
        }

        var configFilePath = Path.Combine(configDirectory, CommonConstants.GetConfigurationFileName(product));
        if (File.Exists(configFilePath))
        {
            LicenseLogger.LicenseLog.Debug($"Configuration file found at: '{configFilePath}'");
            return configFilePath;
        }
        else
        {
            LicenseLogger.LicenseLog.Debug($"Configuration file not found at expected path: '{configFilePath}'");
            // The search climbs only 3 levels when called from here, not the default 5.
            return FindConfigurationFileInAlternativeFolder(configDirectory, product, 3);
        }
    }

    private string GetGlobalConfigurationFile()
    {
        return FindConfigurationFileInDirectory(GetGlobalConfigDirectory(), _product);
    }

    /// <summary>
    /// Locates the local configuration file, falling back to the LicenseManager subdirectory if not found.
    /// </summary>
    private string GetLocalConfigurationFile()
    {
        // The LicenseManager subfolder is used only when neither the local folder nor its
        // KeyLicenceFiles search found a file.
        var configFile = FindConfigurationFileInDirectory(GetLocalConfigDirectory(), _product);
        if (string.IsNullOrEmpty(configFile))
        {
            configFile = FindConfigurationFileInDirectory(GetLocalLicenseManagerDirectory(), _product);
        }
        return configFile;
    }

    /// <summary>
    /// Gets the configuration file path, first checking global directory for file, then local directory, then local LicenseManager directory.
    /// </summary>
    /// <returns>The configuration file path.  Empty string if not found.</returns>
    private string GetConfigurationFile()
    {
        LicenseLogger.LicenseLog.Debug("Getting configuration file");
        var (globalConfigDirectory, localConfigDirectory, localLicenceManagerDirectory) = GetConfigDirectories();

        LicenseLogger.LicenseLog.Debug($"Global Config Directory: {globalConfigDirectory}");
        LicenseLogger.LicenseLog.Debug($"Local Config Directory: {localConfigDirectory}");
        LicenseLogger.LicenseLog.Debug($"Local License Manager Directory: {localLicenceManagerDirectory}");

        // check for global file first, needs Admin permission to write to it
        var configFile = "";
        // Local-only mode never touches the global directory, even just to read it.
        if (!_localDirectoriesOnly)
        {
            LicenseLogger.LicenseLog.Debug("Searching for configuration file in global directory");
            configFile = FindConfigurationFileInDirectory(globalConfigDirectory, _product);
        }

        // If no global config file, then check local folder for a config file.
        if (string.IsNullOrEmpty(configFile))
        {
            LicenseLogger.LicenseLog.Debug("Configuration file not found in global directory.  Searching for configuration file in local directory");
            configFile = FindConfigurationFileInDirectory(localConfigDirectory, _product);
        }

        // If no global config file or local config file, then check local licence manager folder for a config file.
        if (string.IsNullOrEmpty(configFile))
        {
            LicenseLogger.LicenseLog.Debug("Configuration file not found in local directory.  Searching for configuration file in local license manager directory");
            configFile = FindConfigurationFileInDirectory(localLicenceManagerDirectory, _product);
        }

        // The lookup order is global, then local, then local LicenseManager. It returns "" when
        // none has the file, which LoadConfiguration then rejects.
        return configFile;
    }
}
