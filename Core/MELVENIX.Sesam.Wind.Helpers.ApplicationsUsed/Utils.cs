using System;
using System.IO;
using System.Linq;
using System.Management;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.Helpers.String;
using MathNet.Numerics.Statistics;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;
using SesamWindFatigueResults;
using SesamWindFatigueResultsModel;
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.Helpers.ApplicationsUsed
{
    public static class Utils
    {
        /// <summary>
        /// The logger is keyed to the declaring type, Utils.
        /// </summary>
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Passes the array straight to the Operations overload for already loaded applications.
        /// </summary>
        public static string GetProcessingTimeSummary(SesamWindFatigueResultsApplication[] apps)
        {
            return Operations.GetProcessingTimeSummary(apps);
        }

        public static string? GetProcessingTimeText(string folder, out SesamWindFatigueResults.SesamWindFatigueResults? results,
            out SesamWindFatigueResults.SesamWindFatigueResults? permanentLoadsResults, bool includeErrorMessage = true)
        {
            // Returns true only for an onshore structure whose Wajac, Merger and Sestra flags are
            // explicitly false and whose RunPostProcessing is true. A null flag counts as not met.
            // A null analysisInfo fails the first test, and the && short-circuit then keeps the
            // later dereferences from running.
            static bool RunPostProcessingStepOnly(SesamWindFatigueResultsAnalysisInformation? analysisInfo)
            {
                return (analysisInfo?.MetaData?.ProjectSettings?.StructureType == StructureType.OnShoreStructure.ToString())
                    && (analysisInfo.SelectedAnalysisStepsForTheRun?.RunWajac == false)
                    && (analysisInfo.SelectedAnalysisStepsForTheRun?.RunMerger == false)
                    && (analysisInfo.SelectedAnalysisStepsForTheRun?.RunSestra == false)
                    && (analysisInfo.SelectedAnalysisStepsForTheRun?.RunPostProcessing ?? false);
            }

            // Out parameters must be assigned before any return, including the catch path.
            results = null;
            permanentLoadsResults = null;
            try
            {
                var fatigueProcessingTimeText = Operations.GetProcessingTimeSummary(folder, ref results, includeErrorMessage);
                // Spatial-convergence and super-element runs report only the main summary.
                if ((results?.AnalysisInformation?.MetaData?.SpatialConvergence == true) ||
                    (results?.AnalysisInformation?.MetaData?.SuperElementCreation ?? false))
                {
                    return fatigueProcessingTimeText;
                }

                // An onshore post-processing-only run is reported alone when the first application
                // whose name contains "Framework" ran in the cloud. If no such application exists,
                // CloudRun is treated as false.
                if (RunPostProcessingStepOnly(results?.AnalysisInformation) && (results?.ApplicationsUsed.FirstOrDefault(a => a.Name.Contains("Framework"))?.CloudRun ?? false))
                {
                    return fatigueProcessingTimeText;
                }
                var permanentLoadsFolder = Path.Combine(folder, "PermanentLoads");
                if (!Directory.Exists(permanentLoadsFolder))
                {
                    return fatigueProcessingTimeText;
                }
                var permanentLoadsProcessingTimeText = Operations.GetProcessingTimeSummary(permanentLoadsFolder, ref permanentLoadsResults, includeErrorMessage);
                if (!string.IsNullOrEmpty(permanentLoadsProcessingTimeText))
                {
                    // The permanent-loads text is appended directly, with no separator before the
                    // label.
                    fatigueProcessingTimeText += $"Permanent Loads Run: {permanentLoadsProcessingTimeText}";
                }

                return fatigueProcessingTimeText;
            }
            catch (Exception)
            {
                Log.Error($"Error when reading ApplicationsUsed.xml from folder {folder}.");
                // Any failure gives an empty string rather than partial text.
                return "";
            }
        }

        public static WorkflowType GetWorkflowType(SesamWindFatigueResultsAnalysisInformationMetaDataProjectSettings? projectSettings)
        {
            // A null settings object, or a WorkflowType string that Enum.TryParse rejects
            // (case-sensitive), falls back to LowerBound.
            return (projectSettings != null) && Enum.TryParse<WorkflowType>(projectSettings.WorkflowType, out var workflowType) ? workflowType : WorkflowType.LowerBound;
        }

        public static string GetVersionOfThisDll(string dllName)
        {
            try
            {
                // Reads the product version of the named file in the executing assembly's folder.
                // A null directory throws and so returns the fallback.
                return FileVersionInfo.GetVersionInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? throw new Exception(), dllName)).ProductVersion;
            }
            catch (Exception)
            {
                return "0.0.0.0";
            }
        }

        public static long GetTotalFreeSpaceInGb(string path)
        {
            try
            {
                // For example, "C:\data\run" resolves to root "C:\", which then matches drive name
                // "C:\" ignoring case.
                var pathRoot = Path.GetPathRoot(new FileInfo(path).FullName);
                foreach (var drive in DriveInfo.GetDrives())
                {
                    if (drive.IsReady && pathRoot.StartsWith(drive.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Integer division truncates, so 1.5 GB free reports 1. A value of -1
                        // means no ready drive matched the root.
                        return drive.TotalFreeSpace / 1024 / 1024 / 1024;
                    }
                }
                return -1;
            }
            catch (Exception)
            {
                return -2;
            }
        }

        public static double GetAvailableMemoryInGb()
        {
            try
            {
                // The counter value is a float, so the division keeps fractions before rounding to
                // three decimals.
                return System.Math.Round(new PerformanceCounter("Memory", "Available Bytes").NextValue() / 1024 / 1024 / 1024, 3);
            }
            catch (Exception)
            {
                return -2;
            }
        }

        public static string GetMachineName()
        {
            try
            {
                return Environment.MachineName;
            }
            catch (Exception)
            {
                return "NA";
            }
        }

        public static string GetOs()
        {
            try
            {
                // Spaces become underscores so the OS string stays a single token.
                return Environment.OSVersion.VersionString.Replace(' ', '_');
            }
            catch (Exception)
            {
                return "NA";
            }
        }

        public static string GetObfuscatedGetDiskNames()
        {
            try
            {
                var diskNames = string.Empty;
                foreach (ManagementObject wmi_HD in new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive").Get())
                {
                    diskNames += "-";
                    // Adds "-" plus the first word of each disk's model. Two disks "ABC X" and
                    // "XYZ Y" give "-ABC-XYZ" before Rot13 and upper-casing.
                    diskNames += wmi_HD["Model"].ToString().Split(' ').FirstOrDefault();
                }

                return diskNames.Rot13().ToUpperInvariant();
            }
            catch (Exception)
            {
                return "NA";
            }
        }

        public static int GetAvailableProcessors()
        {
            try
            {
                // This is the logical processor count seen by the runtime.
                return Environment.ProcessorCount;
            }
            catch (Exception)
            {
                return -2;
            }
        }
        public static int GetAvailableProcesses()
        {
            try
            {
                // Counts running processes on the local machine, not processors.
                return Process.GetProcesses().Length;
            }
            catch (Exception)
            {
                return -2;
            }
        }

        public static Version NormalizeVersion(Version inputVersion)
        {
            return new Version(
                inputVersion.Major < 0 ? 0 : inputVersion.Major, 
                inputVersion.Minor < 0 ? 0 : inputVersion.Minor,
                inputVersion.Build < 0? 0 : inputVersion.Build,
                inputVersion.Revision < 0? 0 : inputVersion.Revision
            );
        }

    }

}
