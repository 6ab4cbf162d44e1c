/*
 * Finds subfolders whose full path contains a given text, builds the sibling path a folder would
 * take once renamed with the deleted prefix, and composes post-processing subfolder names from a
 * run number and load factors. For the text lookup, the string overload lists the immediate
 * subdirectories and hands them to the set overload, which tries the main text and then the
 * alternative. For the folder names, GetListOfPostProcessingSubFolders picks factor pairs and
 * passes each one through GetPostProcessingSubFolder, GetPostProcessingSubFolderName and the
 * suffix formatter. The Framework-named obsolete members only forward to their post-processing
 * counterparts. Most failures are logged and returned as empty or null results instead of being
 * thrown.
 */
using System;
using MELVENIX.Sesam.Wind.Logger;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace MELVENIX.Sesam.Wind.Helpers.File
{
    public static class FindFolder
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Prepended to the folder's own name by GetDeletedDirectoryPath.
        /// </summary>
        public const string DeletedPrefix = "_deleted_";

        /// <summary>
        /// Has three outcomes that callers tell apart: an empty string when text is null or empty,
        /// null when no path contains text (or on an exception), otherwise the first matching path
        /// in the set's enumeration order. The match is a case-sensitive substring test on the full
        /// path. The null/empty split matters to the ?? chain below: text "" returns "" and stops
        /// the chain, so alternativeText is never tried.
        /// </summary>
        private static string ThatContainsThisText(HashSet<string> directories, string text)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    return string.Empty;
                }
                string filePathThatContainsText = directories.FirstOrDefault(dir => dir.Contains(text));

                return !string.IsNullOrEmpty(filePathThatContainsText) ? filePathThatContainsText : null;
            }
            catch (Exception e)
            {
                Log.Error("Exception in:ThatContainsThisText => ", e);
                return null;
            }
        }

        /// <summary>
        /// alternativeText is searched only when the first lookup yields null, and the final ??
        /// turns a double miss into an empty string, so callers never receive null.
        /// </summary>
        public static string ThatContainsOneOfTheseTexts(HashSet<string> directories, string text, string alternativeText)
        {
            try
            {
                return ThatContainsThisText(directories, text) ?? ThatContainsThisText(directories, alternativeText) ?? string.Empty;
            }
            catch (Exception e)
            {
                Log.Error("Exception in:ThatContainsOneOfTheseTexts => ", e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Errors from listing the folder, such as a missing folder or denied access, are caught
        /// here, logged, and returned as an empty string.
        /// </summary>
        public static string ThatContainsOneOfTheseTexts(string parentFolder, string text, string alternativeText)
        {
            try
            {
                return ThatContainsOneOfTheseTexts(GetDirectoriesInFolder(parentFolder), text, alternativeText);
            }
            catch (Exception e)
            {
                Log.Error("Exception in:ThatContainsOneOfTheseTexts => ", e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns full paths of immediate subdirectories only, not nested ones. There is no catch
        /// here, so a missing folder throws to the caller.
        /// </summary>
        public static HashSet<string> GetDirectoriesInFolder(string folder)
        {
            string[] directories = Directory.GetDirectories(folder);
            var folders = new HashSet<string>();
            foreach (var directory in directories)
            {
                folders.Add(directory);
            }
            return folders;
        }

        /// <summary>
        /// Only builds the path and does not touch the disk. Example: "C:\w\Model1" gives
        /// "C:\w\_deleted_Model1". For a root such as "C:\", the parent is null, Path.Combine
        /// throws, and the method logs the error and returns null.
        /// </summary>
        public static string GetDeletedDirectoryPath(string directoryPathToDelete)
        {
            try
            {
                string parentDirPath = Directory.GetParent(directoryPathToDelete)?.ToString();
                string modelDirName = new DirectoryInfo(directoryPathToDelete).Name;
                string deletedDirectoryName = DeletedPrefix + modelDirName;

                return Path.Combine(parentDirPath, deletedDirectoryName);
            }
            catch (Exception ex)
            {
                Log.Error("Exception in:GetDeletedDirectoryPath => ", ex);
            }
            return null;
        }

        [Obsolete("Use GetListOfPostProcessingSubFolders instead.")]
        public static List<(double fEnv, double fGrav, string frameworkSubFolder)> GetListOfFrameworkSubFolders(bool usePermanentFactors, double combinationLoadFactorEnvironment, string combinationLoadFactorGravity, string combinationLoadFactorBuoyancy, string workspaceFolder, int frameworkRunNumber, bool onlyExistingFolders = false)
        {
            return GetListOfPostProcessingSubFolders(usePermanentFactors, combinationLoadFactorEnvironment, combinationLoadFactorGravity, combinationLoadFactorBuoyancy, workspaceFolder, frameworkRunNumber, onlyExistingFolders);
        }

        /// <summary>
        /// With usePermanentFactors false, both factors are fixed at 1 and the factor strings are
        /// ignored. Otherwise only the first and last entries of each parsed list are used, so
        /// middle entries get no folder. An empty list makes First() throw, which yields an empty
        /// list. Example: gravity [0.9, 1.1], buoyancy [1], run 3, fEnv 1.35 gives
        /// FW3-fE1_35-fG0_9-fB1 and FW3-fE1_35-fG1_1-fB1. The tuple's first two items hold the
        /// gravity and buoyancy factors, in that order.
        /// </summary>
        public static List<(double fEnv, double fGrav, string postProcessingSubFolder)> GetListOfPostProcessingSubFolders(bool usePermanentFactors, double combinationLoadFactorEnvironment, string combinationLoadFactorGravity, string combinationLoadFactorBuoyancy, string workspaceFolder, int postProcessingRunNumber, bool onlyExistingFolders = false, bool codeCheckWithSesamCore = false)
        {
            try
            {
                var gravityFactors = !usePermanentFactors ? new List<double>(1) { 1 } : SesamWindModel.ModelFileAccess.GetListOfEntriesAsDouble(combinationLoadFactorGravity, 1);
                var buoyancyFactors = !usePermanentFactors ? new List<double>(1) { 1 } : SesamWindModel.ModelFileAccess.GetListOfEntriesAsDouble(combinationLoadFactorBuoyancy, 1);

                double firstFg = gravityFactors.First();
                double firstFb = buoyancyFactors.First();

                double lastFg = gravityFactors.Last();
                double lastFb = buoyancyFactors.Last();

                var postProcessingSubFolder1 = GetPostProcessingSubFolder(workspaceFolder, postProcessingRunNumber, combinationLoadFactorEnvironment, firstFg, firstFb, codeCheckWithSesamCore);
                var postProcessingSubFolder2 = GetPostProcessingSubFolder(workspaceFolder, postProcessingRunNumber, combinationLoadFactorEnvironment, lastFg, lastFb, codeCheckWithSesamCore);

                var list = new List<(double, double, string)>
                {
                    (firstFg, firstFb, postProcessingSubFolder1)
                };

                // add the bound if it differs
                if (postProcessingSubFolder1 != postProcessingSubFolder2)
                {
                    list.Add((lastFg, lastFb, postProcessingSubFolder2));
                }

                // Filtering keeps the first/last order and may leave the list empty.
                if (onlyExistingFolders)
                {
                    return list.Where(postProcessingSubFolder => Directory.Exists(postProcessingSubFolder.Item3)).ToList();
                }

                return list;

            }
            catch (Exception e)
            {
                Log.Error("Exception in: GetListOfPostProcessingSubFolders Exception: ", e);
                return new();
            }
        }

        [Obsolete("Use GetPostProcessingSubFolder instead.")]
        public static string GetFrameworksSubFolder(string folder, int runNumber, double fEnv, double fGrav, double fBuo)
        {
            return GetPostProcessingSubFolder(folder, runNumber, fEnv, fGrav, fBuo);
        }

        /// <summary>
        /// Any exception, for example from a null folder, returns folder unchanged and is not
        /// logged.
        /// </summary>
        public static string GetPostProcessingSubFolder(string folder, int runNumber, double fEnv, double fGrav, double fBuo, bool codeCheckWithSesamCore = false)
        {
            try
            {
                return Path.Combine(folder, GetPostProcessingSubFolderName(runNumber, fEnv, fGrav, fBuo, codeCheckWithSesamCore) ?? string.Empty);
            }
            catch
            {
                return folder;
            }
        }

        [Obsolete("Use GetPostProcessingSubFolderName instead.")]
        public static string GetFrameworkSubFolderName(int runNumber, double fEnv, double fGrav, double fBuo)
        {
            return GetPostProcessingSubFolderName(runNumber, fEnv, fGrav, fBuo);
        }

        /// <summary>
        /// The prefix is "SC" for a code check with Sesam Core and "FW" otherwise. Example: run 2,
        /// fEnv 1.35, fGrav 1, fBuo 0.9 gives "FW2-fE1_35-fG1-fB0_9".
        /// </summary>
        public static string GetPostProcessingSubFolderName(int runNumber, double fEnv, double fGrav, double fBuo, bool codeCheckWithSesamCore = false)
        {
            var prefix = codeCheckWithSesamCore ? "SC" : "FW";
            return $"{prefix}{runNumber}-{PostProcessingFolderSuffixWithFEnvAndFGravAndFBuo(fEnv, fGrav, fBuo)}";
        }

        /// <summary>
        /// Invariant formatting fixes '.' as the decimal separator whatever the locale, so the
        /// Replace to '_' always applies. "0.####" rounds to at most four decimals and drops
        /// trailing zeros, so 1.23456 becomes "1_2346" and 1.0 becomes "1".
        /// </summary>
        private static string PostProcessingFolderSuffixWithFEnvAndFGravAndFBuo(double fEnv, double fGrav, double fBuo)
            => FormattableString.Invariant($"fE{fEnv:0.####}-fG{fGrav:0.####}-fB{fBuo:0.####}").Replace('.', '_');
    }
}
