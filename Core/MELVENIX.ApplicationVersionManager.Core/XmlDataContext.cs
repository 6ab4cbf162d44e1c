namespace MELVENIX.ApplicationVersionManager.Core
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Xml;
  using System.Xml.Linq;

  using JetBrains.Annotations;

  /// <summary>
  /// Implementation of <see cref="IDataContext" /> in XML format.
  /// </summary>
  public class XmlDataContext : IDataContext
  {
    /// <summary>
    /// XML layout: a GALDALOR root holding one Global element with the settings and one Applications
    /// element with an Application per name, each holding one Version element per registered
    /// version.
    /// </summary>
    internal const string AppsNodeName = "Applications";

    internal const string AutoSetLatestAsDefaultName = "AutoSetLatestAsDefault";

    internal const string AutoUpdateFromRegistryName = "AutoUpdateFromRegistry";

    internal const string AutoUpdateName = "AutoUpdate";

    internal const string GlobalNodeName = "Global";

    internal const string LatestAsDefaultTypeSettingName = "LatestAsDefaultTypeSetting";

    internal const string RootNodeName = "GALDALOR";

    internal const string VersionName = "Version";

    private const string DefaultPlatform = "32";

    private readonly Dictionary<Brand, string> versionFilesDic = new Dictionary<Brand, string>();

    public XmlDataContext()
    {
      // Building the default paths also creates both brand folders under the user's application
      // data folder, so this constructor touches the disk even if nothing is ever loaded or saved.
      this.VersionFilesDic.Add(Brand.GALDALOR, GetVersionFile(Brand.GALDALOR));
      this.VersionFilesDic.Add(Brand.OBBEBEX, GetVersionFile(Brand.OBBEBEX));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XmlDataContext"/> class with a given version file.
    /// </summary>
    /// <param name="versionFile">A XML file holding have all the version information.</param>
    public XmlDataContext(string versionFile)
    {
      // The brand dictionary stays empty here, and both Deserialize and Serialize use that
      // emptiness to fall back to this single file.
      this.VersionFile = versionFile;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XmlDataContext"/> class with a given version file.
    /// </summary>
    /// <param name="versionDictionary">A collection of <see cref="Brand"/> holding the name and version file as paths. <example> GALDALOR:GALDALOR_ApplicationVersions.xml, OBBEBEX:ApplicationVersions.xml </example></param>
    public XmlDataContext(Dictionary<string, string> versionDictionary)
    {
      // Both keys "GALDALOR" and "OBBEBEX" must be present, or the indexer throws KeyNotFoundException.
      this.VersionFilesDic.Add(Brand.GALDALOR, versionDictionary[Brand.GALDALOR.ToString()]);
      this.versionFilesDic.Add(Brand.OBBEBEX, versionDictionary[Brand.OBBEBEX.ToString()]);
    }

    /// <summary>
    /// Gets Version file.
    /// </summary>
    protected string VersionFile { get; set; }

    /// <summary>
    /// Gets Version file dictionary.
    /// </summary>
    protected Dictionary<Brand, string> VersionFilesDic => this.versionFilesDic;

    /// <inheritdoc />
    [Obsolete("This method is deprecated since 3.0")]
    public void DeleteAllApplications()
    {
    }

    /// <inheritdoc />
    [Obsolete("This method is deprecated since 3.0")]
    public void DeleteApplication(Application application)
    {
    }

    /// <inheritdoc />
    public void Deserialize(
      ref GlobalConfig config,
      ref IDocument document)
    {
      string filepath;

      // When brand files are configured, the OBBEBEX file wins if it exists; the GALDALOR file is read
      // only as a fallback.
      if (this.VersionFilesDic.Any())
      {
        if (File.Exists(this.VersionFilesDic[Brand.OBBEBEX]))
        {
          filepath = this.VersionFilesDic[Brand.OBBEBEX];
        }
        else
        {
          filepath = this.VersionFilesDic[Brand.GALDALOR];
        }
      }
      else
      {
        filepath = this.VersionFile;
      }

      // A missing file is not an error: config and document keep whatever values they already
      // held.
      if (!File.Exists(filepath))
      {
        AppVersionLogger.LogInfo("Version XML file does not exist.");
        return;
      }

      var xDoc = XDocument.Load(filepath);

      if (xDoc.Root == null)
      {
        throw new XmlException("No root element in the file: " + filepath);
      }

      var globalElement = xDoc.Root.Elements(GlobalNodeName).FirstOrDefault();

      if (globalElement == null)
      {
        throw new XmlException("No GlobalElement element in the file: " + filepath);
      }

      var autoUpdateElemement = globalElement.Elements(AutoUpdateName).FirstOrDefault();
      // An absent element reads as false, but a present one must be "true" or "false" (any case),
      // or bool.Parse throws FormatException.
      config.AutoUpdate = autoUpdateElemement != null && bool.Parse(autoUpdateElemement.Value);

      var autoSetLatestAsDefaultElement = globalElement.Elements(AutoSetLatestAsDefaultName).FirstOrDefault();
      config.AutoSetLatestAsDefault = autoSetLatestAsDefaultElement != null && bool.Parse(autoSetLatestAsDefaultElement.Value);

      var autoUpdateFromRegistryElement = globalElement.Elements(AutoUpdateFromRegistryName).FirstOrDefault();
      config.AutoUpdateFromRegistry = autoUpdateFromRegistryElement != null && bool.Parse(autoUpdateFromRegistryElement.Value);

      // Handling document version checking; for older version of the document, take the appropriate measures.
      var versonElement = globalElement.Elements(VersionName).FirstOrDefault();

      // If the version element is not in the document, assume 1.0 version.
      if (versonElement == null)
      {
        config.DocVersion = new Version(1, 0);
      }
      else
      {
        // Only major and minor are read, so "3.0.1" gives 3.0; a value with no dot, such as "3",
        // makes versionNumber[1] throw IndexOutOfRangeException.
        var versionNumber = versonElement.Value.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        config.DocVersion = new Version(int.Parse(versionNumber[0]), int.Parse(versionNumber[1]));
      }

      // Files older than 3.0 never carry this setting, so config keeps its prior value (the
      // constructor sets "V").
      if (config.DocVersion >= new Version(3, 0))
      {
        var latestAsDefaultTypeElement = globalElement.Elements(LatestAsDefaultTypeSettingName).FirstOrDefault();

        if (latestAsDefaultTypeElement != null)
        {
          config.LatestAsDefaultTypeSetting = latestAsDefaultTypeElement.Value;
        }
      }

      // Now handling applications
      var appsElement = xDoc.Root.Elements(AppsNodeName).FirstOrDefault();

      if (appsElement == null)
      {
        throw new XmlException("No Applications element in the file: " + filepath);
      }

      // Each Version child becomes its own Application, and RegisterAppVersion replaces any
      // existing entry that compares equal, so a later duplicate overwrites an earlier one.
      foreach (var appElement in from app in appsElement.Elements("Application") select (app))
      {
        string curAppName = (string)appElement.Attribute("Name");

        foreach (var versionElement in from appVersion in appElement.Elements(VersionName) select (appVersion))
        {
          // Appearing here does not make it stabled. Stability can only be resolved during run-time because registry
          // may not be loaded yet at this time.
          Application appModel = CreateApplication(curAppName, versionElement, config.DocVersion);
          document.RegisterAppVersion(appModel);
        }
      }
    }

    /// <inheritdoc />
    [Obsolete("This method is deprecated since 3.0")]
    public IList<Application> FindAllApplications()
    {
      return new List<Application>();
    }

    /// <inheritdoc />
    [Obsolete("This method is deprecated since 3.0")]
    public Application GetApplication(string appName, string version, string platform = null)
    {
      return null;
    }

    /// <inheritdoc />
    [Obsolete("This method is deprecated since 3.0")]
    public IList<string> GetApplicationVersions(string appName)
    {
      return new List<string>();
    }

    /// <inheritdoc />
    [Obsolete("This method is deprecated since 3.0")]
    public bool GetAutoSetLatestAsDefaultSetting()
    {
      return false;
    }

    /// <inheritdoc />
    [Obsolete("This method is deprecated since 3.0")]
    public bool GetAutoUpdateFromRegistrySetting()
    {
      return false;
    }

    /// <inheritdoc />
    [Obsolete("This method is deprecated since 3.0")]
    public Application GetDefaultApplication(string appName)
    {
      return null;
    }

    /// <inheritdoc />
    [Obsolete("This method is deprecated since 3.0")]
    public void RegisterAppVersion(Application application)
    {
    }

    /// <inheritdoc />
    public void Serialize(GlobalConfig config, IDocument document)
    {
      var doc = new XDocument();

      var root = new XElement(RootNodeName);
      doc.Add(root);

      // Version is written as "Major.Minor" only, matching what Deserialize can parse back.
      // AutoUpdate is not written, so on reload it reads back as false.
      var globalElement = new XElement(
        GlobalNodeName,
        new XElement(AutoSetLatestAsDefaultName, config.AutoSetLatestAsDefault),
        new XElement(AutoUpdateFromRegistryName, config.AutoUpdateFromRegistry),
        new XElement(LatestAsDefaultTypeSettingName, config.LatestAsDefaultTypeSetting),
        new XElement(VersionName, $"{config.DocVersion.Major}.{config.DocVersion.Minor}"));
      root.Add(globalElement);
      var appsElement = new XElement(AppsNodeName);
      root.Add(appsElement);

      var applications = document.FindAllApplications().ToList();
      // Groups are case-sensitive here, while Application.CompareTo ignores case, so "Foo" and
      // "FOO" become two Application elements.
      foreach (var appNameGroup in applications.GroupBy(app => app.Name))
      {
        XElement appNameElement = new XElement(
          "Application",
          new XAttribute("Name", appNameGroup.First().Name));

        foreach (var app in appNameGroup)
        {
          appNameElement.Add(CreateVersionElement(app));
        }

        appsElement.Add(appNameElement);
      }

      // The same document is written to every brand file, so after one save the GALDALOR and OBBEBEX
      // files hold identical content.
      if (this.VersionFilesDic.Values.Any())
      {
        foreach (var versionFile in this.VersionFilesDic.Values)
        {
          doc.Save(versionFile);
        }
      }
      else
      {
        doc.Save(this.VersionFile);
      }
    }

    /// <inheritdoc />
    [Obsolete("This method is deprecated since 3.0")]
    public void SetAutoSetLatestAsDefaultSetting(bool isAutoSetLatestAsDefault)
    {
    }

    /// <inheritdoc />
    [Obsolete("This method is deprecated since 3.0")]
    public void SetAutoUpdateFromRegistrySetting(bool isAutoUpdateFromRegistry)
    {
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1054:URI-like parameters should not be strings", Justification = "Reviewed.")]
    private static Application CreateApplication(string appName, XElement vesionElement, Version docVersion)
    {
      // A missing or unknown PersistenceType reads as Temp, while a new Application defaults to
      // Fixed.
      if (!Enum.TryParse((string)vesionElement.Attribute("PersistenceType"), true, out PersistenceType persistenceType))
      {
        persistenceType = PersistenceType.Temp;
      }

      Application appModel = new Application
      {
          Name = appName,
          InstallDir = (string)vesionElement.Attribute("InstallDir"),
          ExeFilePath = (string)vesionElement.Attribute("ExeFilePath"),
          UserManualPath = (string)vesionElement.Attribute("UserManualPath"),
          Platform = (string)vesionElement.Attribute("Platform"),
          ProductType = (string)vesionElement.Attribute("ProductType"),
          Category = (string)vesionElement.Attribute("Category"),
          VersionNumber = (string)vesionElement.Attribute("VersionNumber"),
          HelpFile = (string)vesionElement.Attribute("HelpFile"),
          IsDefault = (bool)vesionElement.Attribute("IsDefault"),
          PersistenceType = persistenceType
      };

      // To free of pains for loading obsolete version 1.0 xml files prior to version 3.0
      if (docVersion >= new Version(3, 0))
      {
        // Below 3.0 UserSpecifiedDefault is never read and keeps the constructor default of false;
        // from 3.0 on a missing attribute also means false.
        var attribute = vesionElement.Attribute("UserSpecifiedDefault");

        // Backward compatible
        if (attribute != null)
        {
          appModel.UserSpecifiedDefault = (bool)attribute;
        }
        else
        {
          appModel.UserSpecifiedDefault = false;
        }
      }

      return appModel;
    }

    /// <summary>
    /// Null strings are written as empty attributes, except Platform, which falls back to "32".
    /// Reading back gives "" rather than null.
    /// </summary>
    private static XElement CreateVersionElement(Application application)
    {
      return
          new XElement(
              VersionName,
              new XAttribute("VersionNumber", application.VersionNumber ?? string.Empty),
              new XAttribute("InstallDir", application.InstallDir ?? string.Empty),
              new XAttribute("ExeFilePath", application.ExeFilePath ?? string.Empty),
              new XAttribute("UserManualPath", application.UserManualPath ?? string.Empty),
              new XAttribute("Platform", application.Platform ?? DefaultPlatform),
              new XAttribute("ProductType", application.ProductType ?? string.Empty),
              new XAttribute("Category", application.Category ?? string.Empty),
              new XAttribute("HelpFile", application.HelpFile ?? string.Empty),
              new XAttribute("IsDefault", application.IsDefault.ToString(CultureInfo.InvariantCulture)),
              new XAttribute("UserSpecifiedDefault", application.UserSpecifiedDefault.ToString(CultureInfo.InvariantCulture)),
              new XAttribute("PersistenceType", application.PersistenceType.ToString()));
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed.")]
    private static void EnsureFolderExists(string dir)
    {
      if (!Directory.Exists(dir))
      {
        Directory.CreateDirectory(dir);
      }
    }

    [NotNull]
    private static string GetVersionFile(Brand brand)
    {
      // Example: for OBBEBEX the result is
      // <AppData>/OBBEBEX/ApplicationVersionManager/ApplicationVersions.xml.
      string commonPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      string filename;
      string directory;

      switch (brand)
      {
        case Brand.GALDALOR:
          filename = "GALDALOR_ApplicationVersions.xml";
          directory = @"GALDALOR/ApplicationVersionManager";
          break;
        case Brand.OBBEBEX:
          filename = "ApplicationVersions.xml";
          directory = @"OBBEBEX/ApplicationVersionManager";
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(brand));
      }

      var folder = Path.Combine(commonPath, directory);
      // The folder is made before returning, so a later doc.Save to this path does not fail for a
      // missing directory.
      EnsureFolderExists(folder);

      return Path.Combine(folder, filename);

    }

    /// <summary>
    /// Application element names.
    /// </summary>
    internal struct AppElement
    {
      public const string ElementName = "Application";

      public const string NameAttribute = "Name";
    }

    protected enum Brand
    {
      GALDALOR,
      OBBEBEX
    }

    /// <summary>
    /// Constants for version element, definitions of attributes of version element.
    /// </summary>
    internal struct VersionElement
    {
      /// <summary>
      /// Name of category attribute.
      /// </summary>
      public const string CategoryAttribute = "Category";

      /// <summary>
      /// Name of version element.
      /// </summary>
      public const string ElementName = "Version";

      /// <summary>
      /// Name of exe file path attribute.
      /// </summary>
      public const string ExeFilePathAttribute = "ExeFilePath";

      /// <summary>
      /// Name of help file attribute.
      /// </summary>
      public const string HelpFileAttribute = "HelpFile";

      /// <summary>
      /// Name of IsDefault attribute.
      /// </summary>
      public const string IsDefaultAttribute = "IsDefault";

      /// <summary>
      /// Name of Install directory attribute.
      /// </summary>
      public const string PathAttribute = "InstallDir";

      /// Added in version 2.1
      /// <summary>
      /// Name of Persistence type attribute.
      /// </summary>
      public const string PersistenceTypeAttribute = "PersistenceType";

      /// <summary>
      /// Name of platform attribute.
      /// </summary>
      public const string PlatformAttribute = "Platform";

      /// Added in version 2.2
      /// <summary>
      /// Name of ProductType attribute.
      /// </summary>
      public const string ProductTypeAttribute = "ProductType";

      /// <summary>
      /// Name of user manual attribute.
      /// </summary>
      public const string UserManualAttribute = "UserManualPath";

      /// Added in version 3.0
      /// <summary>
      /// Name of user specified default attribute.
      /// </summary>
      public const string UserSpecifiedDefaultAttribute = "UserSpecifiedDefault";

      /// <summary>
      /// Name of version number atrribute.
      /// </summary>
      public const string VersionNumberAttribute = "VersionNumber";
    }
  }
}
