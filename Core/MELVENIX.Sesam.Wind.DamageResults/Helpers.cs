/*
 * Shared static helpers for the wind damage-results code. They pick the selected wave/wind
 * combinations out of a setup model, map each combination to its folder under the project folder,
 * and build numbered input file names and post-processing subfolder names from a run number and
 * load factors. A combination's folder is looked up in three steps: the default name built from
 * its name and unique id, then a scan of the project folder's subdirectories, then the default
 * path as a fallback. Other members read model data from a combination's ApplicationsUsed.xml,
 * open streams with timed retries, read result cards and format values for use in names. Most
 * lookups catch exceptions and return an empty or zero result instead of throwing.
 */
using MELVENIX.Sesam.Wind.Logger;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Sif.Decoder;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;
using System.Threading;
using SesamWindModel;
using SesamWindFatigueResultsModel;
using MELVENIX.Sesam.Wind.Helpers;
using MELVENIX.Sesam.Wind.Helpers.File;

namespace MELVENIX.Sesam.Wind.DamageResults
{
    public static class Helpers
    {
        /// <summary>
        /// File identifier strings for the ULS member check and punch check outputs, exposed as
        /// public constants.
        /// </summary>
        public const string ULSMemberCheckFileIdentifier = "MCHK1";
        public const string ULSPunchCheckFileIdentifier = "PCHK1";
        /// <summary>
        /// Upper bound on attempts in StreamReaderWithRetry and StreamWriterWithRetry; with 5, the
        /// waits after failed attempts are 1, 2, 3, 4 and 5 seconds.
        /// </summary>
        private const int MaxNumberOfTries = 5;

        /// <summary>
        /// The Windows extended-length path prefix, used for paths beyond the classic length limit.
        /// </summary>
        [Obsolete("Use MELVENIX.Sesam.Wind.Helpers.File.FileUtils.GetLongPathIfNeeded instead.")]
        public const string DosDevicePathPrefix = "\\\\?\\";

        /// <summary>
        /// Result of GetSelectedCombinationsInfo: the selected combinations in model order, their
        /// count as EndIndex, and the number of framework runs taken from project settings.
        /// </summary>
        public record SelectedCombinationsInfo(
            List<SesamWindExtensionSetUpWaveWindCombination> Combinations,
            int EndIndex,
            int NumberOfFrameworkRuns);

        /// <summary>
        /// Element and node counts read from a combination's ApplicationsUsed.xml;
        /// GetModelDataFromFirstSelectedCombination returns all zeros when they cannot be read.
        /// </summary>
        public record ModelDataInfo(int NumberOfNodes, int NumberOfElements, int ElementsBetweenSeaLevelAndMudLine);

        public static SelectedCombinationsInfo GetSelectedCombinationsInfo(this SesamWindExtensionSetUp model)
        {
            // Keeps the model's order of combinations, so EndIndex is simply the number of
            // selected entries.
            var combinations = model.WaveWindCombination.Where(wwc => wwc.Selected).ToList();
            var endIndex = combinations.Count;
            // The main framework file plus the additional ones: 2 additional files give 3 runs.
            // When ProjectSettings is null, the null-conditional chain yields null and the count
            // falls back to 1.
            var numberOfFrameworkRuns = (model?.ProjectSettings?.NumberOfAdditionalFrameworkFiles + 1) ?? 1;
            return new(combinations, endIndex, numberOfFrameworkRuns);
        }

        /// <summary>
        /// Only the first selected combination is inspected; its folder is resolved with the same
        /// lookup used elsewhere, so a folder that exists under a different name can still be
        /// found.
        /// </summary>
        public static ModelDataInfo GetModelDataFromFirstSelectedCombination(string projectFolderPath, SesamWindExtensionSetUp model)
        {
            try
            {
                var combination = model.WaveWindCombination?.FirstOrDefault(wwc => wwc.Selected);
                if (combination == null)
                {
                    // A null combination list or no selected combination gives zeros.
                    return new(0, 0, 0);
                }

                var path = GeneratePathForWaveWindCombinationOrTakeExistingIfExists(projectFolderPath, combination);
                var filePath = Path.Combine(path, "ApplicationsUsed.xml");
                if (!File.Exists(filePath))
                {
                    return new(0, 0, 0);
                }

                var ApplicationsUsed = SesamWindFatigueResultsModel.Operations.GetDeserialized(filePath);
                var modelData = ApplicationsUsed?.AnalysisInformation?.ModelData;
                // A file without AnalysisInformation or ModelData also gives zeros.
                return modelData != null ? new(modelData.NumberOfNodes, modelData.NumberOfElements, modelData.ElementsBetweenSeaLevelAndMudLine) : new(0, 0, 0);
            }
            catch
            {
                // Any failure, including a deserialization error, yields zeros rather than an
                // exception, so callers cannot tell a read failure from an empty model.
                return new(0, 0, 0);
            }
        }

        /// <summary>
        /// Rounds up to the next multiple of 30: 61 gives 90, while 60 stays 60 and 0 stays 0.
        /// Negative inputs round toward zero, so -45 gives -30.
        /// </summary>
        public static double RoundUpToNearest30Seconds(double totalSeconds)
        {
            return Math.Ceiling(totalSeconds / 30) * 30;
        }

        /// <summary>
        /// Finds the enum member's field by its name and returns its DescriptionAttribute text.
        /// Members without the attribute, and combined flag values whose ToString names no single
        /// field, return ToString().
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }

        public static string GetPostProcessingFileName(int runNumber, bool useSesamCoreUls)
        {
            // Run 2 with useSesamCoreUls false gives Framework_const2.jnl; run 0 gives the plain
            // name.
            return GenerateInputFileNameWithNumber(useSesamCoreUls ? "SesamCore_const.jnl" : "Framework_const.jnl", runNumber);
        }

        /// <summary>
        /// With prefixNumber, the number goes in front of the whole name: 3 and "a.jnl" give
        /// "3a.jnl". Otherwise it goes between the base name and the extension, giving "a3.jnl",
        /// and any directory part of inputFileName is dropped. Zero or negative numbers leave the
        /// name unchanged in both modes.
        /// </summary>
        public static string GenerateInputFileNameWithNumber(string inputFileName, int fileNumber, bool prefixNumber = false)
        {
            if (prefixNumber)
            {
                return fileNumber > 0 ? fileNumber + inputFileName : inputFileName;
            }
            var withoutExtension = Path.GetFileNameWithoutExtension(inputFileName);
            var extension = Path.GetExtension(inputFileName);
            return fileNumber > 0 ? withoutExtension + fileNumber + extension : inputFileName;
        }

        /// <summary>
        /// The default folder is used if it exists. Otherwise a subdirectory of the project folder
        /// whose full path contains the default path or the combination's unique id is used. If
        /// neither exists, the default path is returned anyway, so callers may still need to create
        /// it.
        /// </summary>
        public static string GeneratePathForWaveWindCombinationOrTakeExistingIfExists(string projectFolderPath, SesamWindExtensionSetUpWaveWindCombination combination)
        {
            var defaultPath = GenerateDefaultPathForWaveWindCombination(projectFolderPath, combination);
            if (Directory.Exists(defaultPath))
            {
                return defaultPath;
            }
            // The candidates come from a HashSet, so when several subdirectories match, which one
            // wins is not defined.
            var existingPath = ThatContainsOneOfTheseTexts(projectFolderPath, defaultPath, combination.UniqueId);
            if (string.IsNullOrEmpty(existingPath))
            {
                existingPath = defaultPath;
            }
            return existingPath;
        }

        /// <summary>
        /// A null project folder gives an empty string rather than throwing; otherwise the result
        /// is projectFolderPath joined with "Name-UniqueId".
        /// </summary>
        public static string GenerateDefaultPathForWaveWindCombination(string projectFolderPath, SesamWindExtensionSetUpWaveWindCombination combination)
        {
            if (projectFolderPath == null)
            {
                return string.Empty;
            }
            string combinationFolderName = GenerateDirectoryNameForWaveWindCombination(combination);
            return Path.Combine(projectFolderPath, combinationFolderName);
        }

        /// <summary>
        /// Returns string.Empty for an empty search text, null when no directory contains the text
        /// or the lookup throws, and otherwise the first match in set enumeration order.
        /// </summary>
        private static string? ThatContainsThisText(HashSet<string> directories, string text)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    return string.Empty;
                }
                var dir = directories.FirstOrDefault(dir => dir.Contains(text));
                return string.IsNullOrEmpty(dir) ? null : dir;
            }
            catch
            {
                return null;
            }
        }

        public static string ThatContainsOneOfTheseTexts(HashSet<string> directories, string text, string alternativeText)
        {
            try
            {
                // An empty primary text returns string.Empty rather than null, so the ?? chain
                // stops there and the alternative text is not tried; null from both searches ends
                // as string.Empty.
                return ThatContainsThisText(directories, text) ?? ThatContainsThisText(directories, alternativeText) ?? string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Failures listing parentFolder, such as a missing or null folder, are caught and reported
        /// as string.Empty, the same as finding no match.
        /// </summary>
        public static string ThatContainsOneOfTheseTexts(string parentFolder, string text, string alternativeText)
        {
            try
            {
                var directories = GetDirectoriesInFolder(parentFolder);
                return ThatContainsOneOfTheseTexts(directories, text, alternativeText);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Directory.GetDirectories returns full paths of immediate subdirectories only, so the
        /// text matching above runs against full paths. It throws for a missing folder, which
        /// leaves error handling to the callers.
        /// </summary>
        public static HashSet<string> GetDirectoriesInFolder(string folder)
        {
            string[] directories = Directory.GetDirectories(folder);
            HashSet<string> hash = new HashSet<string>();
            foreach (var dir in directories)
            {
                hash.Add(dir);
            }
            return hash;
        }

        /// <summary>
        /// A null combination gives an empty name.
        /// </summary>
        public static string GenerateDirectoryNameForWaveWindCombination(SesamWindExtensionSetUpWaveWindCombination? combination)
        {
            if (combination != null)
            {
                return GenerateDirectoryNameForWaveWindCombination(combination.Name, combination.UniqueId);
            }
            return string.Empty;
        }

        public static string GenerateDirectoryNameForWaveWindCombination(string name, string uniqueId)
        {
            // "Case A" and id "x1" give "Case A-x1"; an empty or null name gives just the id, with
            // no leading dash.
            return (!string.IsNullOrEmpty(name) ? name + "-" : string.Empty) + uniqueId;
        }

        public static string RemoveInvalidXmlChars(this string text)
        {
            // Each char is tested on its own with XmlConvert.IsXmlChar, and rejected ones are
            // dropped rather than replaced.
            return new string(text.Where(ch => XmlConvert.IsXmlChar(ch)).ToArray());
        }

        /// <summary>
        /// Get the long path of a file, if it is beyond the classic 260 characters limit.
        /// </summary>
        /// <param name="path">Path to evaluate.</param>
        /// <param name="forceLongPath">Force the transformation into long path? Defaults to false.</param>
        public static string GetLongPathIfNeeded(string path, bool forceLongPath = false)
        {
            return FileUtils.GetLongPathIfNeeded(path, forceLongPath);
        }

        [Obsolete("Use GetListOfPostProcessingSubFolders instead.")]
        public static List<(double fatigueEnvironmentLoadFactor, double fatigueGravityLoadFactor, string fatigueFolderPath)> GetListOfFrameworkSubFolders(
            bool usePermanentFactors, 
            double combinationLoadFactorEnvironment, 
            string combinationLoadFactorGravity, 
            string combinationLoadFactorBuoyancy, 
            string workspaceFolder, 
            int frameworkRunNumber, 
            bool onlyExistingFolders = false)
        {
            // Forwards with codeCheckWithSesamCore left false, so folder names keep the FW prefix.
            return GetListOfPostProcessingSubFolders(
                usePermanentFactors, 
                combinationLoadFactorEnvironment, 
                combinationLoadFactorGravity, 
                combinationLoadFactorBuoyancy, 
                workspaceFolder, 
                frameworkRunNumber, 
                onlyExistingFolders);
        }

        /// <summary>
        /// Builds folder entries only for the first and last gravity and buoyancy factors of the
        /// parsed lists; middle entries are ignored. Without permanent factors, both factors are 1.
        /// Each tuple carries the gravity factor, the buoyancy factor and the folder path, and the
        /// environment factor appears only in the folder name.
        /// </summary>
        public static List<(double fatigueEnvironmentLoadFactor, double fatigueGravityLoadFactor, string fatigueFolderPath)> GetListOfPostProcessingSubFolders(
            bool usePermanentFactors, 
            double combinationLoadFactorEnvironment, 
            string combinationLoadFactorGravity, 
            string combinationLoadFactorBuoyancy, 
            string workspaceFolder, 
            int postProcessingRunNumber, 
            bool onlyExistingFolders = false, 
            bool codeCheckWithSesamCore = false)
        {
            try
            {
                var listFGrav = usePermanentFactors ? ModelFileAccess.GetListOfEntriesAsDouble(combinationLoadFactorGravity, 1) : new List<double> { 1 };
                var listFBouy = usePermanentFactors ? ModelFileAccess.GetListOfEntriesAsDouble(combinationLoadFactorBuoyancy, 1) : new List<double> { 1 };
                var startFGrav = listFGrav.First();
                var startFBouy = listFBouy.First();
                var endFGrav = listFGrav.Last();
                var endFBouy = listFBouy.Last();
                var startFolderPath = GetPostProcessingSubFolder(workspaceFolder, postProcessingRunNumber, combinationLoadFactorEnvironment, startFGrav, startFBouy, codeCheckWithSesamCore);
                var endFolderPath = GetPostProcessingSubFolder(workspaceFolder, postProcessingRunNumber, combinationLoadFactorEnvironment, endFGrav, endFBouy, codeCheckWithSesamCore);
                var all = new List<(double, double, string)>() { (startFGrav, startFBouy, startFolderPath) };
                // Equal start and end folders, as with single-entry lists, give one entry instead
                // of a duplicate.
                if (startFolderPath != endFolderPath)
                {
                    all.Add((endFGrav, endFBouy, endFolderPath));
                }
                if (onlyExistingFolders)
                {
                    // The existence filter can leave the list empty.
                    return all.Where(postProcessingSubFolder => Directory.Exists(postProcessingSubFolder.Item3)).ToList();
                }
                return all;
            }
            catch
            {
                // Any failure, such as First() on an empty factor list, gives an empty list.
                return new List<(double, double, string)>();
            }
        }

        [Obsolete("Use GetPostProcessingSubFolder instead.")]
        public static string GetFrameworksSubFolder(string folder, int runNumber, double fEnv, double fGrav, double fBuo)
        {
            // Forwards with the default FW prefix.
            return GetPostProcessingSubFolder(folder, runNumber, fEnv, fGrav, fBuo);
        }

        public static string GetPostProcessingSubFolder(string folder, int runNumber, double fEnv, double fGrav, double fBuo, bool codeCheckWithSesamCore = false)
        {
            try
            {
                return Path.Combine(folder, GetPostProcessingSubFolderName(runNumber, fEnv, fGrav, fBuo, codeCheckWithSesamCore) ?? "");
            }
            catch
            {
                // When combining throws, for example on a null folder, the bare folder argument is
                // returned instead of an exception.
                return folder;
            }
        }

        [Obsolete("Use GetPostProcessingSubFolderName instead.")]
        public static string GetFrameworkSubFolderName(int runNumber, double fEnv, double fGrav, double fBuo)
        {
            return GetPostProcessingSubFolderName(runNumber, fEnv, fGrav, fBuo);
        }

        /// <summary>
        /// Run 2, fEnv 1.35, fGrav 1, fBuo 0.9 give "FW2-fE1_35-fG1-fB0_9", or "SC2-..." with
        /// codeCheckWithSesamCore.
        /// </summary>
        public static string GetPostProcessingSubFolderName(int runNumber, double fEnv, double fGrav, double fBuo, bool codeCheckWithSesamCore = false)
        {
            var prefix = codeCheckWithSesamCore ? "SC" : "FW";
            return $"{prefix}{runNumber}-{PostProcessingFolderSuffixWithFEnvAndFGravAndFBuo(fEnv, fGrav, fBuo)}";
        }

        private static string PostProcessingFolderSuffixWithFEnvAndFGravAndFBuo(double fEnv, double fGrav, double fBuo)
        {
            // Invariant formatting guarantees a '.' decimal separator before it is replaced by
            // '_'. The 0.#### format keeps at most four decimals and drops trailing zeros, so
            // 1.23456 gives "1_2346", and factors that agree to four decimals map to the same
            // folder.
            return FormattableString.Invariant($"fE{fEnv:0.####}-fG{fGrav:0.####}-fB{fBuo:0.####}").Replace('.', '_');
        }

        public static string GetSortableFormattedDateWithTime()
        {
            // Uses local time.
            return GetSortableFormattedDateWithTime(DateTime.Now);
        }

        public static string GetSortableFormattedDateWithTime(DateTime date)
        {
            // Zero-padded fields and a 24-hour clock make these strings sort chronologically as
            // plain text; the invariant culture keeps digits and calendar independent of the
            // current culture.
            return date.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// ArgumentNullException and FileNotFoundException propagate at once. Other exceptions,
        /// such as an IOException for a file held by another process, lead to a wait of
        /// numberOfTries seconds before the next attempt.
        /// </summary>
        public static StreamReader StreamReaderWithRetry(string file)
        {
            int numberOfTries = 1;
            do
            {
                try
                {
                    return new StreamReader(file);
                }
                catch (ArgumentNullException)
                {
                    throw;
                }
                catch (FileNotFoundException)
                {
                    throw;
                }
                catch (Exception)
                {
                    if (numberOfTries > MaxNumberOfTries)
                    {
                        throw;
                    }
                }

                Thread.Sleep(TimeSpan.FromSeconds(numberOfTries));
                numberOfTries++;
            }
            while (numberOfTries <= MaxNumberOfTries);

            // After the fifth failure, the loop waits 5 seconds, leaves with numberOfTries at 6
            // and reaches this null, so callers must handle null; the waits add up to 15 seconds.
            return null;
        }

        /// <summary>
        /// Same retry rules as StreamReaderWithRetry; append chooses between appending to and
        /// overwriting an existing file.
        /// </summary>
        public static StreamWriter StreamWriterWithRetry(string file, bool append)
        {
            int numberOfTries = 1;
            do
            {
                try
                {
                    return new StreamWriter(file, append);
                }
                catch (ArgumentNullException)
                {
                    throw;
                }
                catch (FileNotFoundException)
                {
                    throw;
                }
                catch (Exception)
                {
                    if (numberOfTries > MaxNumberOfTries)
                    {
                        throw;
                    }
                }

                Thread.Sleep(TimeSpan.FromSeconds(numberOfTries));
                numberOfTries++;
            }
            while (numberOfTries <= MaxNumberOfTries);

            // Reached after five failed attempts and about 15 seconds of waiting.
            return null;
        }

        /// <summary>
        /// Returns the first card list from the reader's result, or null for an empty path or when
        /// the reader yields nothing.
        /// </summary>
        public static List<ISifData> ReadCardsFromFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }

            var reader = new ResultFileReader(filePath);

            var allCards = reader.Read(false, false);
            if (allCards != null && allCards.Any())
            {
                return allCards[0];
            }

            return null;
        }
    }
}
