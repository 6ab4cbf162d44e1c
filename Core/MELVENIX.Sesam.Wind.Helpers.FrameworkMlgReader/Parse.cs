/*
 * Reads MLG log files to recover names that were shortened in conversion, and checks FRAMEWORK.MLG
 * files for input errors. The mapping readers scan line by line for a header announcing a long
 * concept or joint name, then hand the same reader to AddNewNameMapping, which consumes the next
 * two lines and stores the converted name against the real one. The Get...Name lookups translate a
 * name through such a map and fall back to the name itself. The folder checks stream FRAMEWORK.MLG
 * looking for "Input file error." and report the failing folder through a ref parameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using  MELVENIX.Sesam.Wind.Helpers.File;
using  MELVENIX.Sesam.Wind.Logger;

namespace  MELVENIX.Sesam.Wind.Helpers.FrameworkMlgReader
{
    public static class Parse
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Returns the mapped name when braceName is a key, otherwise braceName unchanged; a null
        /// braceName makes ContainsKey throw.
        /// </summary>
        public static string GetRealBeamName(string braceName, Dictionary<string, string> beamMapping)
        {
            // ReSharper disable once InvertIf
            if (!beamMapping.ContainsKey(braceName))
            {
                return braceName;
            }
            return beamMapping[braceName];
        }

        /// <summary>
        /// Same fallback lookup as GetRealBeamName, applied to joint names.
        /// </summary>
        public static string GetRealJointName(string jointName, Dictionary<string, string> dictionary)
        {
            // ReSharper disable once InvertIf
            if (!dictionary.ContainsKey(jointName))
            {
                return jointName;
            }
            return dictionary[jointName];
        }

        /// <summary>
        /// Returns an empty map when the log has no matching header line.
        /// </summary>
        public static Dictionary<string, string> GetBeamMapping(string mlgFile)
        {
            Log.Debug($"Parsing {mlgFile}");

            Dictionary<string, string> map = new Dictionary<string, string>();

            StreamReader reader = null;
            // Pattern:
            // * Concept #0048710 has name greater than 8 characters.
            // * Name is B0EC_M0_C0
            // * Concept #0048711 has name greater than 8 characters.
            // * Name is B4NA_M0_C0
            // * Concept #0048712 has name greater than 8 characters.
            // * Name is B4NB_M0_C0

            try
            {
                // Opens the log through the retry helper with 5 as its argument; a failure to open
                // reaches the catch below and is rethrown after logging.
                reader = FileUtils.StreamWithRetry<StreamReader>(mlgFile, 5);

                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    // All three fragments must be present; the header line itself is not stored,
                    // only the two lines that follow it.
                    if (!string.IsNullOrEmpty(line) && line.Contains("* Concept") && line.Contains("has name greater than") && line.Contains("8 characters."))
                    {
                        // Advances the shared reader past the two name lines, so they are never
                        // tested as headers themselves.
                        AddNewNameMapping(reader, map);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Exception in {MethodBase.GetCurrentMethod()?.Name}: ", ex);
                throw;
            }
            finally
            {
                // Closes the reader whether parsing finished or threw.
                if (reader != null)
                    reader.Close();
            }

            return map;
        }

        /// <summary>
        /// Same scan as GetBeamMapping, differing only in the header text it matches.
        /// </summary>
        public static Dictionary<string, string> GetJointMapping(string mlgFile)
        {
            Log.Debug($"Parsing {mlgFile}");

            Dictionary<string, string> map = new Dictionary<string, string>();

            StreamReader reader = null;
            // Pattern:
            // * Joint has name greater than 8 characters.
            // * Name is B0EC_M0_C0
            // * Joint has name greater than 8 characters.
            // * Name is B4NA_M0_C0
            // * Joint has name greater than 8 characters.
            // * Name is B4NB_M0_C0

            try
            {
                reader = FileUtils.StreamWithRetry<StreamReader>(mlgFile, 5);

                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (!string.IsNullOrEmpty(line) && line.Contains("* Joint has name greater than") && line.Contains("8 characters."))
                    {
                        AddNewNameMapping(reader, map);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Exception in {MethodBase.GetCurrentMethod()?.Name}: ", ex);
                throw;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            return map;
        }

        /// <summary>
        /// Takes the real name from the first line by deleting "* Name is ". It takes the converted
        /// name from the second line by deleting "* Name ", "will be used" and every period, then
        /// trimming trailing spaces; e.g. "* Name B0EC will be used." gives the key "B0EC". If
        /// either line is null or empty nothing is added, and the lines already read stay consumed.
        /// </summary>
        private static void AddNewNameMapping(StreamReader reader, Dictionary<string, string> map)
        {
            try
            {
                string line = reader.ReadLine();
                // ReSharper disable once ConstantConditionalAccessQualifier
                if (string.IsNullOrEmpty(line)) return;
                line = line.Trim();
                string realName = line.Replace("* Name is ", string.Empty);
                line = reader.ReadLine();
                // ReSharper disable once ConstantConditionalAccessQualifier
                if (string.IsNullOrEmpty(line)) return;
                line = line.Trim();
                string mlgConvertedName = line.Replace("* Name ", string.Empty).Replace("will be used", string.Empty).Replace(".", string.Empty).TrimEnd(' ');
                // Add throws on a converted name already in the map; that exception is logged and
                // rethrown here and again by the caller, so the whole parse fails.
                map.Add(mlgConvertedName, realName);
            }
            catch (Exception ex)
            {
                Log.Error($"Exception in {MethodBase.GetCurrentMethod()?.Name}: ", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns true when no folder's FRAMEWORK.MLG contains an input error. An empty list
        /// counts as error-free, and any exception, including one from a null list, yields false.
        /// </summary>
        public static bool CheckFoldersForErrorInFrameworkMlgContent(List<string> folders, ref string frameworkFailingFolder)
        {
            try
            {
                int foldersCount = folders.Count;
                switch (foldersCount)
                {
                    case 0:
                        return true;
                    case 1:
                        return IsFrameworkMlgFileErrorFree(folders.FirstOrDefault(), ref frameworkFailingFolder);
                    default:
                        // Stops at the first failing folder, so later folders are not checked.
                        foreach(string f in folders)
                            if (!IsFrameworkMlgFileErrorFree(f, ref frameworkFailingFolder))
                            {
                                frameworkFailingFolder = f;
                                return false;
                            }

                        return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A folder without FRAMEWORK.MLG counts as error-free, and the file is read only until the
        /// first matching line. An exception returns false without setting frameworkFailingFolder.
        /// </summary>
        public static bool IsFrameworkMlgFileErrorFree(string folder, ref string frameworkFailingFolder)
        {
            try
            {
                string fileName = Path.Combine(folder, @"FRAMEWORK.MLG");
                if (System.IO.File.Exists(fileName) && System.IO.File.ReadLines(fileName).Any(line => line.Contains("Input file error.")))
                {
                    frameworkFailingFolder = folder;
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
