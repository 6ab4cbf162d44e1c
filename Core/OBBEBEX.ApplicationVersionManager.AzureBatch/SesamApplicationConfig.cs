/*
 * Maps executable names to SesamApplication entries, some of which carry component
 * sub-applications. The constructor builds the whole table, so every new instance starts with the
 * same contents, and InitializeAVM creates one per versioned variable. GetApplication uppercases
 * its argument to match the uppercase keys.
 */
using System;
using System.Collections.Generic;

namespace OBBEBEX.ApplicationVersionManager.AzureBatch
{
    public class SesamApplicationConfig
    {
        /// <summary>
        /// Keys are uppercase, and GetApplication only looks up the uppercased name, so a key
        /// containing lowercase letters could never be found.
        /// </summary>
        private Dictionary<string, SesamApplication> _sesamApps;

        public SesamApplicationConfig()
        {
            _sesamApps = new Dictionary<string, SesamApplication>();
            _sesamApps.Add("SESTRA", new SesamApplication { Name = "Sestra", RelativePathToExe = "sestra.exe" });
            _sesamApps.Add("WAJAC", new SesamApplication { Name = "Wajac", RelativePathToExe = "wajac.exe" });
            _sesamApps.Add("FRAMEWORK", new SesamApplication { Name = "Framework", RelativePathToExe = "framework.exe" });
            _sesamApps.Add("SPLICE", new SesamApplication { Name = "Splice", RelativePathToExe = "splice.exe" });
            _sesamApps.Add("GENIE", new SesamApplication { Name = "GeniE", RelativePathToExe = "genier.exe" });
            // The lookup key need not match Name: a variable for WINDAPPLICATION2 registers as
            // WindApplication.
            _sesamApps.Add("WINDAPPLICATION2", new SesamApplication { Name = "WindApplication", RelativePathToExe = "windapplication.exe" });
            _sesamApps.Add("WADAM", new SesamApplication { Name = "Wadam", RelativePathToExe = "wadam.exe" });
            // With an empty relative path, Path.Combine returns the install directory itself as
            // the main record's exe path, and the runnable executables come from the components
            // added below.
            _sesamApps.Add("WASIM", new SesamApplication { Name = "Wasim", RelativePathToExe = "" });
            

            // Components are attached only after their parents are added, because the indexer
            // throws KeyNotFoundException for a missing key.
            _sesamApps["SPLICE"].Components.Add(new SesamApplication { Name = "Gensod", RelativePathToExe = "gensod.exe" });
            _sesamApps["SPLICE"].Components.Add(new SesamApplication { Name = "Pilgen", RelativePathToExe = "pilgen.exe" });
            _sesamApps["WASIM"].Components.Add(new SesamApplication { Name = "Wasim_Fourier", RelativePathToExe = "wasim_fourier.exe" });
            _sesamApps["WASIM"].Components.Add(new SesamApplication { Name = "Wasim_Mesh", RelativePathToExe = "wasim_mesh.exe" });
            _sesamApps["WASIM"].Components.Add(new SesamApplication { Name = "Wasim_Setup", RelativePathToExe = "wasim_setup.exe" });
            _sesamApps["WASIM"].Components.Add(new SesamApplication { Name = "Wasim_Snapshots", RelativePathToExe = "wasim_snapshots.exe" });
            _sesamApps["WASIM"].Components.Add(new SesamApplication { Name = "Wasim_Solve", RelativePathToExe = "wasim_solve.exe" });
            _sesamApps["WASIM"].Components.Add(new SesamApplication { Name = "Wasim_Stru", RelativePathToExe = "wasim_stru.exe" });
        }

        /// <summary>
        /// Returns null for unlisted names, which InterpretEnvironmentVariable treats as an
        /// ordinary single-exe application; name must not be null, because ToUpper is called on it.
        /// </summary>
        public SesamApplication GetApplication(string name)
        {
            if (_sesamApps.ContainsKey(name.ToUpper()))
            {
                return _sesamApps[name.ToUpper()];
            }

            return null;
        }
    }
}
