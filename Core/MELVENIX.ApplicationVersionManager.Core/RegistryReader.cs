/*
 * Builds the list of installed applications from the local machine registry. RetrieveApplications
 * opens the two vendor keys in the 32-bit registry view and, on a 64-bit operating system, again
 * in the 64-bit view, tagging each entry with the platform of the view it came from.
 * GetApplications walks application-name subkeys and their version subkeys and reads the install
 * and executable values. It consults AppNameHelper to skip excluded names, pick a category and add
 * an entry for each component executable found on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace MELVENIX.ApplicationVersionManager.Core
{
    /// <summary>
    /// Scans the GALDALOR and OBBEBEX vendor keys under HKLM for Name\Version subkeys. Each found version
    /// becomes a Temp entry, replaced on every registry refresh.
    /// </summary>
    public class RegistryReader : IRegistryReader
    {
        #region Constants
        private const string GaldalorKey = @"Software\GALDALOR";
        private const string ObbebexKey = @"Software\OBBEBEX";

        private const string InstallDir = "InstallDir";
        private const string ExeFilePath = "ExeFilePath";
        private const string ProductType = "ProductType";
        private const string UserManualPath = "UserManualPath";

        #endregion
        #region Public Method
        public IEnumerable<Application> RetrieveApplications()
        {
            var applicationList = new List<Application>();

            // Opening the 32-bit view explicitly reads the same keys whether this process runs as
            // 32-bit or 64-bit.
            var localMachine32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

            // OpenSubKey returns null for a missing key, which GetApplications turns into no
            // entries.
            var galdalorKey = localMachine32.OpenSubKey(GaldalorKey);
            applicationList.AddRange(GetApplications(galdalorKey, "32"));

            var obbebexKey = localMachine32.OpenSubKey(ObbebexKey);
            applicationList.AddRange(GetApplications(obbebexKey, "32"));

            // On a 32-bit operating system only the 32-bit view is read, so every entry is tagged
            // "32".
            if (Environment.Is64BitOperatingSystem)
            {
                var localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

                galdalorKey = localMachine64.OpenSubKey(GaldalorKey);
                applicationList.AddRange(GetApplications(galdalorKey, "64"));

                obbebexKey = localMachine64.OpenSubKey(ObbebexKey);
                applicationList.AddRange(GetApplications(obbebexKey, "64"));
            }

            return applicationList;
        }

        /// <summary>
        /// Expects a vendor key whose subkeys are application names, each holding version subkeys;
        /// the galdalorKey parameter receives either vendor key.
        /// </summary>
        private static IEnumerable<Application> GetApplications(RegistryKey galdalorKey, string platform)
        {
            var appNames = new List<Application>();

            if (galdalorKey == null)
            {
                return appNames;
            }

            var subKeyNames = galdalorKey.GetSubKeyNames();
            foreach (var appName in subKeyNames)
            {
                // Excluded names are skipped, ignoring case, before any of their subkeys is
                // opened.
                if(AppNameHelper.IsExcludedApplication(appName))
                {
                    continue;
                }

                var appVersionsKey = galdalorKey.OpenSubKey(appName);
                if (appVersionsKey == null)
                {
                    continue;
                }

                var versionKeyNames = appVersionsKey.GetSubKeyNames();
                foreach (var versionName in versionKeyNames)
                {
                    var internalVersionKey = appVersionsKey.OpenSubKey(versionName);
                    if (internalVersionKey == null)
                    {
                        continue;
                    }
                    // Values are cast to string, so a value stored with a non-string registry type
                    // throws InvalidCastException and ends the scan.
                    var installDir = (string) internalVersionKey.GetValue(InstallDir);
                    var exeFile = (string) internalVersionKey.GetValue(ExeFilePath);

                    // A version with neither value is logged and skipped; either one alone is
                    // enough to produce an entry.
                    if (installDir == null  && exeFile == null)
                    {
                        AppVersionLogger.LogError(string.Format("The application {0} {1} does not follow GALDALOR installation standard.", appName, versionName));
                        continue;
                    }
                    if (installDir == null)
                    {
                        // RegistryKey.ToString gives the key's full path, so the log names the
                        // exact key.
                        AppVersionLogger.LogError("Can not find the key: InstallDir under " + internalVersionKey);
                    }
                    if (exeFile == null)
                    {
                        AppVersionLogger.LogInfo("Can not find the key: ExeFilePath under " + internalVersionKey);
                        // installDir is non-null here because the both-null case was skipped; the
                        // result stays null for applications without a known fallback.
                        exeFile = AppNameHelper.TryResolveExeFilePath(appName, installDir);
                    }
                    var productType = (string)internalVersionKey.GetValue(ProductType);
                    if (string.IsNullOrWhiteSpace(productType))
                    {
                        // A missing or blank ProductType defaults to "V".
                        productType = AppVersionService.ProductTypeV;
                    }

                    #region UserMannual and Help
                    var userManualFile = (string)internalVersionKey.GetValue(UserManualPath);
                    #endregion

                    #region Category
                    // Empty string when the name is in no configured category.
                    var categoryName = AppNameHelper.GetCategoryName(appName);
                    #endregion

                    //add the application to the list
                    var application = new Application
                    {
                        Name = appName,
                        VersionNumber = versionName,

                        InstallDir = installDir,
                        ExeFilePath = exeFile,

                        UserManualPath = userManualFile,

                        ProductType = productType,
                        Platform = platform,

                        PersistenceType = PersistenceType.Temp,
                        Category = categoryName,

                        IsDefault = false,

                        HelpFile = string.Empty,
                        IconUri = string.Empty
                    };

                    appNames.Add(application);

                    // Components are added only when the config lists them and the install
                    // directory exists, and each one only if its resolved executable exists;
                    // InstallDir C:\Apps\Tool with relative path Bin\Sub.exe is checked as
                    // C:\Apps\Tool\Bin\Sub.exe.
                    if (AppNameHelper.HasComponents(appName)
                        && installDir != null 
                        && Directory.Exists(installDir))
                    {
                        foreach (var componentInfo in AppNameHelper.GetComponents(appName))
                        {
                            var componentExeFilePath = Path.GetFullPath(Path.Combine(installDir, componentInfo.SuggestedRelativePath));
                            if (File.Exists(componentExeFilePath))
                            {
                                // A component entry copies the parent's version, platform, product
                                // type and manual path, takes the component's own name, and gets
                                // the fixed category "Component".
                                var componentApp = new Application
                                {
                                    Name = componentInfo.Name,
                                    VersionNumber = versionName,
                                    InstallDir = installDir,
                                    ExeFilePath = componentExeFilePath,
                                    UserManualPath = userManualFile,
                                    ProductType = productType,
                                    Platform = platform,
                                    PersistenceType = PersistenceType.Temp,
                                    Category = "Component",
                                    IsDefault = false,
                                    HelpFile = string.Empty,
                                    IconUri = string.Empty
                                };

                                appNames.Add(componentApp);
                            }

                        }
                    }


                }
            }
            return appNames;
        }
        #endregion
    }
}
