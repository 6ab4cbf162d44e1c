/*
 * Turns prefixed environment variables into Application records, registers each with the shared
 * AppVersionServiceLocator.Default writer, then saves once at the end. GetApplications scans the
 * whole environment and sorts prefixed names into versioned ones (containing '#') and unversioned
 * ones. The values of the unversioned ones serve only to mark which versioned install directories
 * are defaults. Each versioned name is cut into an executable name and a version. Names known to
 * SesamApplicationConfig expand into a main record plus component records, and any other name
 * gives one record pointing at name.exe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MELVENIX.ApplicationVersionManager.Core;

namespace OBBEBEX.ApplicationVersionManager.AzureBatch
{
    public static class InitializeAVM
    {
        /// <summary>
        /// Only variables whose names begin with this prefix are considered, and
        /// InterpretEnvironmentVariable strips it again before splitting.
        /// </summary>
        private const string _variablePrefix = "AZ_BATCH_APP_PACKAGE_";
        /// <summary>
        /// Separates executable name from version in a variable name, e.g. the prefix plus
        /// "sestra#10.2" yields sestra and 10.2.
        /// </summary>
        private const char _versionSeparator = '#';


        public static void Init()
        {
            var applicationsWhichCanBeRelied = GetApplications();
            foreach (var app in applicationsWhichCanBeRelied)
            {
                AppVersionServiceLocator.Default.AppVersionWriter.RegisterApplication(app);
            }
            // Save comes after the loop, so it is not reached if GetApplications or any
            // registration throws.
            AppVersionServiceLocator.Default.Save();
        }

        public static void Init(string logFile)
        {
            // Logging is initialized before Init so that the scan and registration already run
            // with it in place.
            AppVersionServiceLocator.InitializeLogging(logFile);
            Init();
        }

        public static List<Application> GetApplications()
        {
            List<Application> applications = new List<Application>();
            var relevantEnvirnomentVariables = new Dictionary<string, string>();
            var variablesWithoutVersion = new List<string>();
            GetRelevantEnvironmentVariables(Environment.GetEnvironmentVariables(), relevantEnvirnomentVariables, variablesWithoutVersion);
            foreach (var entry in relevantEnvirnomentVariables)
            {
                // Default status is matched by install directory only: a versioned variable counts
                // as default when any unversioned prefixed variable holds the same value, e.g.
                // prefix+"foo#2.1" and prefix+"foo" both set to D:\apps\foo. Names are not
                // compared.
                var isDefault = variablesWithoutVersion.Exists(installDir => installDir == entry.Value);
                applications.AddRange(InterpretEnvironmentVariable(entry.Key, entry.Value, isDefault));
            }
            return applications;
        }

        /// <summary>
        /// Entries whose key is not a string, or does not start with the prefix, are skipped.
        /// </summary>
        private static void GetRelevantEnvironmentVariables(IDictionary allEnvironmentVariables,
            IDictionary variablesWithVersion, IList variablesWithoutVersion)
        {
            foreach (DictionaryEntry environmentVariable in allEnvironmentVariables)
            {
                var variable = environmentVariable.Key as string;
                if (variable == null || !variable.StartsWith(_variablePrefix))
                {
                    continue;
                }
                if (variable.Contains(_versionSeparator.ToString()))
                {
                    // Keyed by the full variable name, with the install directory as the value.
                    variablesWithVersion.Add(variable, environmentVariable.Value);
                }
                else
                {
                    // Only the value is kept, because it is used solely for the default lookup in
                    // GetApplications.
                    variablesWithoutVersion.Add(environmentVariable.Value);
                }
            }
        }

        private static List<Application> InterpretEnvironmentVariable(string environmentVariable, string installDir, bool isDefault)
        {
            // Replace removes every occurrence of the prefix, and Split must then give exactly two
            // parts: "GENIE#8.3" gives GENIE and 8.3, while "A#B#C" gives three parts and yields
            // no application.
            var variableArray = environmentVariable.Replace(_variablePrefix, "").Split(_versionSeparator);
            var applications = new List<Application>();
            if (variableArray.Length != 2)
            {
                return applications;
            }
            var executableName = variableArray[0];
            var version = variableArray[1];

            // Sesam has both main and sub applications having the same version but pointing to different exe.
            // And a user cannot select the version of the sub applications. So, handling this separately.
            var sesamApplication = new SesamApplicationConfig().GetApplication(executableName);
            // Main and component records share the same install directory, version and default
            // flag, and differ only in name, exe path and Category.
            if (sesamApplication != null)
            {
                applications.Add(NewApplication(sesamApplication.Name, installDir, Path.Combine(installDir, sesamApplication.RelativePathToExe), version, isDefault));
                foreach (SesamApplication component in sesamApplication.Components)
                {
                    applications.Add(NewApplication(component.Name, installDir, Path.Combine(installDir, component.RelativePathToExe), version, isDefault, true));
                }
                return applications;
            }

            // Unlisted names get an exe path built from the name, e.g. D:\apps\foo with foo gives
            // D:\apps\foo\foo.exe.
            applications.Add(NewApplication(executableName, installDir, Path.Combine(installDir, executableName + ".exe"), version, isDefault));
            return applications;
        }

        /// <summary>
        /// isDefault sets both UserSpecifiedDefault and IsDefault, and isComponent only switches
        /// Category between "Component" and empty. Platform and ProductType are the same fixed
        /// values for every record.
        /// </summary>
        private static Application NewApplication(string name, string installDir, string exePath, string version, bool isDefault, bool isComponent = false)
        {
            return new Application
            {
                Name = name,
                InstallDir = installDir,
                ExeFilePath = exePath,
                VersionNumber = version,
                Platform = "64",
                ProductType = "V",
                UserSpecifiedDefault = isDefault,
                IsDefault = isDefault,
                Category = isComponent ? "Component" : ""
            };
        }
    }
}
