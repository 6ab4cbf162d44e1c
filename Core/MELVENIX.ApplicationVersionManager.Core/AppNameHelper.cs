/*
 * Loads two XML configurations once, when the type is first used, into static lookup tables and
 * answers name queries from them. The static constructor reads the embedded applications config
 * into a map from upper-cased category to upper-cased registry names. It then reads the components
 * config into a map from upper-cased application name to its component list, and finally fills a
 * fixed exclusion set. RegistryReader and AppVersionSearcher query these tables to skip names,
 * assign a category, and expand an installed application into its component executables. The
 * tables are written only by the loaders the static constructor calls, so later calls only read
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace MELVENIX.ApplicationVersionManager.Core
{
    /// <summary>
    /// Describes one component of an application: its name and the path of its executable relative
    /// to the parent's install directory, which RegistryReader and AppVersionSearcher resolve with
    /// Path.Combine and Path.GetFullPath.
    /// </summary>
    internal class ComponentInfo
    {
        private string _name = string.Empty;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _suggestedRelativePath = string.Empty;

        public string SuggestedRelativePath
        {
            get { return _suggestedRelativePath; }
            set { _suggestedRelativePath = value; }
        }

    }

    internal class AppNameHelper
    {
        #region Constants

        private const string ApplicationsConfig = "ApplicationsConfig.xml";
        private const string CategoryElement = "Category";
        private const string RegistryNameAttribute = "RegistryName";

        private const string ComponentsConfig = "ComponentsConfig.xml";
        private const string ApplicationElement = "Application";
        private const string ComponentElement = "Component";
        private const string NameAttribute = "Name";
        private const string SuggestedRelativePathAttribute = "SuggestedRelativePath";

        /// <summary>
        /// Static field initializers run before the static constructor body, so this per-user
        /// folder under roaming application data is set before LoadComponentsConfig uses it for the
        /// editable copy of the components config.
        /// </summary>
        private static readonly string ApplicationVersionManagerConfigDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"OBBEBEX\ApplicationVersionManager");

        #endregion

        #region Fields

        /// <summary>
        /// Maps an upper-cased category name to the upper-cased registry names of the applications
        /// in it; duplicate Category elements merge into one set.
        /// </summary>
        private static readonly Dictionary<string, HashSet<string>> ApplicationsDict = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Maps an upper-cased application name to its components; the first config document that
        /// lists a name supplies that name's whole list.
        /// </summary>
        private static readonly Dictionary<string, List<ComponentInfo>> ComponentsDict = new Dictionary<string, List<ComponentInfo>>();

        /// <summary>
        /// Application names that RegistryReader skips entirely, matched ignoring case.
        /// </summary>
        private static readonly HashSet<string> ExcludeApplications = new HashSet<string>();

        #endregion

        #region Constructors

        /// <summary>
        /// Runs the three loaders once, in this order, before any static member is used; an
        /// exception escaping here makes every later use of the type fail with
        /// TypeInitializationException.
        /// </summary>
        static AppNameHelper()
        {
            LoadApplicationsConfig();
            LoadComponentsConfig();
            LoadExcludedApplicationsConfig();
        }

        #endregion

        /// <summary>
        /// The exclusion list is fixed in code rather than read from a file.
        /// </summary>
        private static void LoadExcludedApplicationsConfig()
        {
            ExcludeApplications.Add("SiftoolDLL_stdcall");
            ExcludeApplications.Add("SiftoolDLL_cdecl");
        }

        #region Private Static Methods

        private static void LoadApplicationsConfig()
        {
            try
            {
                // The resource name is the assembly name, a dot and the file name; a missing
                // resource leaves the category map empty, so every GetCategoryName call returns an
                // empty string.
                var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Assembly.GetExecutingAssembly().GetName().Name + "." + ApplicationsConfig);

                if (stream == null)
                {
                    return;
                }
                
                var xDoc = XDocument.Load(stream);
                // root of the file
                if (xDoc.Root != null)
                {
                    foreach (var categoryElement in xDoc.Root.Elements(CategoryElement))
                    {
                        // A Category or Application element without the expected attribute throws
                        // here; the catch logs it and stops loading, keeping the entries added so
                        // far.
                        var categoryName = categoryElement.Attribute(NameAttribute).Value.ToUpperInvariant();
                        if (!ApplicationsDict.ContainsKey(categoryName))
                        {
                            ApplicationsDict.Add(categoryName, new HashSet<string>());
                        }
                        
                        // elements of the application
                        foreach (var applicationElement in categoryElement.Elements(ApplicationElement))
                        {
                            var registryName = applicationElement.Attribute(RegistryNameAttribute).Value.ToUpperInvariant();
                            if (!ApplicationsDict[categoryName].Contains(registryName))
                            {
                                ApplicationsDict[categoryName].Add(registryName);
                            }
                        }

                    }

                }

            }
            catch (Exception ex)
            {
                // Nothing is written unless AppVersionLogger.InitializeLogging ran before the
                // first use of this type.
                AppVersionLogger.LogError("Error occurs when loading the applications config. Details: \r\n" + ex.Message);
            }
        }

        private static void LoadComponentsConfig()
        {
            // the config checked into code is the initial config, used when the config file doesn't exist
            // components will be added when an application is installed and its components info in the config.
            var externalComponentConfig = Path.Combine(ApplicationVersionManagerConfigDir, ComponentsConfig);
            var internalComponentStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Assembly.GetExecutingAssembly().GetName().Name + "." + ComponentsConfig);
            if (internalComponentStream == null)
            {
                // Thrown outside the try, so it escapes the static constructor instead of being
                // logged.
                throw new Exception("Internal error: Embedded resource missing.");
            }

            // copy the config checked into code to the user config dir
            if (!File.Exists(externalComponentConfig))
            {
                Directory.CreateDirectory(ApplicationVersionManagerConfigDir);
                using (var fileStream = new FileStream(externalComponentConfig, FileMode.CreateNew))
                {
                    internalComponentStream.CopyTo(fileStream);
                    // Rewinds the embedded stream so it can be parsed again below; without this
                    // the second XDocument.Load would start reading at the end of the stream.
                    internalComponentStream.Seek(0, SeekOrigin.Begin);
                }
            }

            // load the components config
            try
            {
                // The component-config is first read from user's config file and folling by our checked in component-config
                // The sequence of reading decides the priority. Here, settings in component-config file takes high priority 
                // than our default setting

                var docList = new List<XDocument>();
                // User file first, embedded defaults second: because a name already in the map is
                // skipped, the user file's list wins for any application both define, and the
                // embedded config only adds names the user file lacks.
                docList.Add(XDocument.Load(externalComponentConfig));
                docList.Add(XDocument.Load(internalComponentStream));

                foreach (var xDoc in docList)
                {
                    // root of the file
                    if (xDoc.Root != null)
                    {
                        // elements of the application
                        foreach (var applicationElement in xDoc.Root.Elements(ApplicationElement))
                        {
                            // application name
                            var name = applicationElement.Attribute(NameAttribute).Value.ToUpperInvariant();
                            if (!ComponentsDict.ContainsKey(name))
                            {
                                ComponentsDict.Add(name, new List<ComponentInfo>());

                                // elements of the component
                                foreach (var componentElement in applicationElement.Elements(ComponentElement))
                                {
                                    // A Component missing Name or SuggestedRelativePath throws;
                                    // the catch then abandons the remaining documents, so a
                                    // failure in the user file also leaves out the embedded
                                    // defaults.
                                    var componentName = componentElement.Attribute(NameAttribute).Value;
                                    var relativePath = componentElement.Attribute(SuggestedRelativePathAttribute).Value;
                                    ComponentsDict[name].Add(new ComponentInfo
                                    {
                                        Name = componentName,
                                        SuggestedRelativePath = relativePath
                                    });
                                }
                            }
                                
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                AppVersionLogger.LogError("Error occurs when loading the components config file. Details: \r\n" + ex.Message);
            }
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// LINQ Contains with a case-insensitive comparer enumerates the set, so names match
        /// ignoring case.
        /// </summary>
        public static bool IsExcludedApplication(string appName)
        {
            return ExcludeApplications.Contains(appName, StringComparer.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Returns the first category, in dictionary enumeration order, whose set holds appName
        /// ignoring case, reformatted with only its first letter upper-case; a stored key "TOOLS"
        /// gives "Tools". An unlisted name yields an empty string.
        /// </summary>
        public static string GetCategoryName(string appName)
        {
            foreach (var categoryName in ApplicationsDict.Keys)
            {
                if (ApplicationsDict[categoryName].Contains(appName, StringComparer.OrdinalIgnoreCase))
                {
                    // The first char of the category name will be in upper case, and the rest in lower case
                    char c = char.ToUpper(categoryName.First());
                    return c + categoryName.Substring(1).ToLowerInvariant();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// An unknown name gets a new empty list, while a known one returns the stored list itself,
        /// so callers must not modify it or they change the shared table.
        /// </summary>
        public static List<ComponentInfo> GetComponents(string name)
        {
            var key = name.ToUpper();
            if (!ComponentsDict.ContainsKey(key))
            {
                return new List<ComponentInfo>();
            }
            
            return ComponentsDict[key];
        }
        /// <summary>
        /// True exactly when GetComponents would return a stored list rather than a new empty one.
        /// </summary>
        public static bool HasComponents(string name)
        {
            return ComponentsDict.ContainsKey(name.ToUpper());
        }

        /// <summary>
        /// Fallback for one application matched by name that registers no executable path: returns
        /// its fixed executable under installDir, which must be non-null, and null for every other
        /// name.
        /// </summary>
        public static string TryResolveExeFilePath(string name, string installDir)
        {
            // HydroMesh's exe file is HydroMeshSetup.exe. It doens't have 'ExemFilePath' registered.
            if (name.Equals("HydroMesh", StringComparison.OrdinalIgnoreCase))
            {
                return Path.GetFullPath(Path.Combine(installDir, @"Bin\HydroMeshSetup.exe"));
            }

            return null;
        }

        #endregion
    }
}
