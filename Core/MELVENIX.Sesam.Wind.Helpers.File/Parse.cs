/*
 * Counts items in project and load-case files by reading their text. It counts lines that contain
 * a word, screening and hotspot check points through the "CheckPointId" marker, and wave
 * components as the line count minus a fixed number of header lines. Every path is resolved
 * against a root and passed through FileUtils.GetValidatedPathUnderRoot before it is read. Read
 * failures are logged and reported as 0 (or a partial count) or as "NA".
 */
using System;
using MELVENIX.Sesam.Wind.Logger;
using SesamWindModel;
using System.IO;
using System.Reflection;

namespace MELVENIX.Sesam.Wind.Helpers.File
{
    public static class Parse
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Counts lines, not occurrences, so a line holding the word twice adds one. The match is a
        /// case-sensitive substring test. A missing file gives 0. If reading fails partway, the
        /// error is logged and the lines counted so far are returned.
        /// </summary>
        public static int GetNumberOfOccurrencesOfThisWordInFile(string fullFilePath, string word)
        {
            int numberOfOccurrences = 0;
            if (System.IO.File.Exists(fullFilePath))
            {
                try
                {
                    using (StreamReader sr = new StreamReader(fullFilePath))
                    {
                        while (!sr.EndOfStream)
                        {
                            var line = sr.ReadLine();
                            if (line is not null && line.Contains(word))
                            {
                                numberOfOccurrences++;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
            return numberOfOccurrences;
        }

        /// <summary>
        /// Returns 0 when no screening model file is set or the screening check is turned off.
        /// Otherwise it counts the model file's lines that contain "CheckPointId".
        /// </summary>
        public static int GetNumberOfScreenedElements(string projectDirectory, SesamWindExtensionSetUpProjectSettings projectSettings)
        {
            if (projectSettings.SesamCoreScreeningModelFile is not null)
            {
                if (!projectSettings.SesamCoreRunScreeningCheck)
                {
                    return 0;
                }

                return GetNumberOfOccurrencesOfThisWordInFile(GetProjectFilePath(projectDirectory, projectSettings.SesamCoreScreeningModelFile), "CheckPointId");
            }
            return 0;
        }

        /// <summary>
        /// A rooted path is first rewritten relative to root, and a relative path is used as it is.
        /// Example: root "C:\p" with "C:\p\m\s.xml" gives "m\s.xml".
        /// </summary>
        private static string GetProjectFilePath(string root, string filePath)
        {
            string relative = Path.IsPathRooted(filePath)
                ? Path.GetRelativePath(root, filePath)
                : filePath;
            return FileUtils.GetValidatedPathUnderRoot(root, relative);
        }

        /// <summary>
        /// Follows the same rules as GetNumberOfScreenedElements, but uses the hotspot model file
        /// and the hotspot-check flag.
        /// </summary>
        public static int GetNumberOfHotspots(string projectDirectory, SesamWindExtensionSetUpProjectSettings projectSettings)
        {
            if (projectSettings.SesamCoreHotSpotModelFile is not null)
            {
                if (!projectSettings.SesamCoreRunHotSpotCheck)
                {
                    return 0;
                }
                return GetNumberOfOccurrencesOfThisWordInFile(GetProjectFilePath(projectDirectory, projectSettings.SesamCoreHotSpotModelFile), "CheckPointId");
            }
            return 0;
        }

        /// <summary>
        /// Each file kind has a fixed header length: Bladed sea 11, SIMA wave elevation 4, SIMA
        /// wave components 3. Later branches overwrite earlier ones, so if several paths are given,
        /// the SIMA components file wins. Example: a 111-line Bladed file gives "100". If a later
        /// read throws, the value from the last successful read (or "NA") is returned.
        /// </summary>
        public static string GetNumberOfWaveComponentsFromBladedOrSimaFile(string loadcaseWorkingDirectory, string relativeBladedSeaFilePath, string relativeSimaWaveElevationFilePath, string relativeSimaWaveComponentsFilePath, string trustedRoot = null)
        {
            int NumberOfWaveComponents(string relativeFilePath, int noOfHeaderLinesToDiscard)
            {
                return ReadAllLinesInRelativeFilePath(relativeFilePath).Length - noOfHeaderLinesToDiscard;
            }

            string[] ReadAllLinesInRelativeFilePath(string relativeFilePath)
            {
                return System.IO.File.ReadAllLines(GetValidatedInputFilePath(relativeFilePath));
            }

            string GetValidatedInputFilePath(string relativeFilePath)
            {
                // The candidate is resolved from the working directory, then expressed relative to
                // the validation root, which is trustedRoot when given and the working directory
                // otherwise.
                string candidateFull = Path.GetFullPath(Path.Combine(loadcaseWorkingDirectory, relativeFilePath));
                string root = trustedRoot ?? loadcaseWorkingDirectory;
                string relativeToRoot = Path.GetRelativePath(root, candidateFull);
                return FileUtils.GetValidatedPathUnderRoot(root, relativeToRoot);
            }

            string numberOfWaveComponents = "NA";
            try
            {
                if (!string.IsNullOrEmpty(relativeBladedSeaFilePath))
                {
                    numberOfWaveComponents = $"{NumberOfWaveComponents(relativeBladedSeaFilePath, 11)}";
                }
                if (!string.IsNullOrEmpty(relativeSimaWaveElevationFilePath))
                {
                    numberOfWaveComponents = $"{NumberOfWaveComponents(relativeSimaWaveElevationFilePath, 4)}";
                }
                if (!string.IsNullOrEmpty(relativeSimaWaveComponentsFilePath))
                {
                    numberOfWaveComponents = $"{NumberOfWaveComponents(relativeSimaWaveComponentsFilePath, 3)}";
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return numberOfWaveComponents;
        }
    }
}
