/*
 * Picks, from a set of wind file names, the one whose name encodes the same parameters as a given
 * load case. GetWindFromDatFileThatMatchesLoadCase reads wind speed, wave direction, wind
 * direction, yaw error and wave seed out of each name, either from digit windows (BHawC names) or
 * from fixed character positions (.dat names), and compares them with the load case through
 * LoadCaseExtensions. GetNonBHawCWindThatMatchesLoadCase matches on the load case name alone.
 * Every name parser returns null instead of throwing when a name does not fit, and both matchers
 * log exceptions and return null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;
using log4net;

namespace MELVENIX.Sesam.Wind.Converters.BHawCToWind
{
    public class ConverterHelper
    {
        private readonly ILog log = LogManager.GetLogger(typeof(ConverterHelper));

        /// <summary>
        /// Runs the general matcher with the BHawC name parsers and the "bhr_"/"HT_" prefix filter
        /// switched on.
        /// </summary>
        public string GetBHawCWindThatMatchesLoadCase(BHawCSimplifiedLoadCase loadCase, HashSet<string> windFileNames)
        {
            return GetWindFromDatFileThatMatchesLoadCase(loadCase, windFileNames, true);
        }


        /// <summary>
        /// Returns a matching file name or null. Apart from the wave seed, a file matches only when
        /// each parsed value equals the load case value after rounding: each delta is an integer,
        /// so any nonzero delta reaches the 0.01 limit.
        /// </summary>
        public string GetWindFromDatFileThatMatchesLoadCase(BHawCSimplifiedLoadCase loadCase,
            HashSet<string> windFileNames, bool bhawcStyle = false)
        {
            try
            {
                if (loadCase.Name == null)
                {
                    return null;
                }

                // Name key: upper-cased, hyphens removed, then padded with '_' or cut to exactly
                // five characters, so "dlc1-2a" gives "DLC12" and "A1" gives "A1___". The Contains
                // filter below is ordinal and case-sensitive on the file names.
                var loadCaseNameAsItWouldBeFormattedInTheFilename = loadCase.Name.ToUpperInvariant()
                    .Replace("-", string.Empty).PadRight(5, '_').Substring(0, 5);

                var resultCandidates = new ConcurrentBag<string>();

                Parallel.ForEach(windFileNames.Where(x =>
                        x.Contains(
                            loadCaseNameAsItWouldBeFormattedInTheFilename)),
                    (windFile, state) =>
                    {
                        if (bhawcStyle == true)
                        {
                            // In BHawC mode only names starting with "bhr_" or "HT_" go on to be
                            // parsed; in .dat mode every name that passed the key filter does.
                            if (windFile == null || !(windFile.StartsWith("bhr_") || windFile.StartsWith("HT_")))
                            {
                                return;
                            }
                        }

                        var windSpeed = bhawcStyle
                            ? GetMeanWindSpeedFromBHawCFileName(windFile)
                            : GetWindSpeedFromDatFileName(windFile);
                        // Parsing and comparing stop at the first value that is missing or
                        // differs. A null value means the name did not fit the expected layout.
                        if (windSpeed == null)
                        {
                            return;
                        }

                        if (LoadCaseExtensions.GetWindSpeedDelta(loadCase.WindSpeed, (int)(windSpeed)) >= 0.01)
                        {
                            return;
                        }

                        // Directions read from the file are compared with the load case direction
                        // mirrored by ToBHawCDirection, so a load case at 90 matches a file value
                        // of 270.
                        var mainWaveDirection = bhawcStyle
                            ? GetWaveDirectionFromBHawCFileName(windFile)
                            : GetMainWaveDirectionFromDatFileName(windFile);
                        if (mainWaveDirection == null)
                        {
                            return;
                        }

                        if (LoadCaseExtensions.GetWaveDirectionDelta(loadCase.MainWaveDirection, (int)(mainWaveDirection)) >= 0.01)
                        {
                            return;
                        }

                        var getWindDirection = bhawcStyle
                            ? GetWindDirectionFromBHawCFileName(windFile)
                            : GetWindDirectionFromDatFileName(windFile);
                        if (getWindDirection == null)
                        {
                            return;
                        }

                        if (LoadCaseExtensions.GetWindDirectionDelta(loadCase.WindDirection, (int)(getWindDirection)) >= 0.01)
                        {
                            return;
                        }

                        var getYawError = bhawcStyle
                            ? GetYawErrorFromBHawCFileName(windFile)
                            : GetYawErrorFromDatFileName(windFile);
                        if (getYawError == null)
                        {
                            return;
                        }

                        if (LoadCaseExtensions.GetYawErrorDelta(loadCase.YawError, (int)(getYawError)) >= 0.01)
                        {
                            return;
                        }


                        var waveSeed = bhawcStyle
                            ? GetWaveSeedFromBHawCFileName(windFile)
                            : GetWaveSeedFromDatFileName(windFile);
                        if (waveSeed == null)
                        {
                            return;
                        }

                        {
                            // Seed check: when the load case seed has no more digits than the file
                            // seed, the two must be numerically equal. When it has more, the
                            // file's seed digits need only be its prefix, so a load case seed of
                            // 12345 matches a file seed of 123.
                            var sWaveSeed = loadCase.WaveSeed.ToString(CultureInfo.InvariantCulture);
                            var sWaveSeed2 = waveSeed.ToString();
                            if (sWaveSeed.Length <= sWaveSeed2.Length)
                            {
                                if (LoadCaseExtensions.GetWaveSeedDelta(loadCase.WaveSeed, (int)(waveSeed)) >= 0.01)
                                {
                                    return;
                                }
                            }
                            else if (!sWaveSeed.StartsWith(sWaveSeed2))
                            {
                                return;
                            }
                        }


                        resultCandidates.Add(windFile);
                        // Break stops later items from starting, but items earlier in the sequence
                        // and ones already running can still add matches. The bag may therefore
                        // hold several names, and First returns whichever the bag enumerates
                        // first.
                        state.Break();
                        return;
                    });


                if (!resultCandidates.IsEmpty)
                {
                    return resultCandidates.First();
                }
            }
            catch (Exception ex)
            {
                log?.Error("Exception in:" +
                           $"GetWindFromDatFileThatMatchesLoadCase => {MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers.CallStack.Remove(ex)}");
            }

            return null;
        }

        /// <summary>
        /// Matches on the load case name only. A null Name throws inside the try and ends in a
        /// logged null result.
        /// </summary>
        public string GetNonBHawCWindThatMatchesLoadCase(BHawCSimplifiedLoadCase combination,
            HashSet<string> windFileNames)
        {
            try
            {
                var nameToMatch = combination.Name.ToUpperInvariant();

                if (string.IsNullOrEmpty(nameToMatch))
                {
                    return null;
                }

                var candidates = windFileNames.Where(x => x.Contains(nameToMatch)).ToList();


                // A numeric name must not touch other digits. For example, "12" accepts
                // "case_12.zip" but rejects "case_112.zip" because a digit precedes the hit. Only
                // the first occurrence in each name is checked.
                if (double.TryParse(nameToMatch, NumberStyles.Any, CultureInfo.InvariantCulture,
                        out var _)) //nameToMatch is a number
                {
                    var resultCandidates = new ConcurrentBag<string>();

                    Parallel.ForEach(candidates, (candidate, state) =>
                    {
                        int index = candidate.IndexOf(nameToMatch, StringComparison.Ordinal);

                        if (index > 0 && char.IsNumber(candidate[index - 1]))
                        {
                            return;
                        }

                        int endIndex = index + nameToMatch.Length;
                        if (endIndex < candidate.Length && char.IsNumber(candidate[endIndex]))
                        {
                            return;
                        }

                        resultCandidates.Add(candidate);

                        state.Break();
                        return;
                    });

                    if (!resultCandidates.IsEmpty)
                    {
                        return resultCandidates.First();
                    }
                }
                else
                {
                    // For non-numeric names, .zip files (extension case ignored) are preferred
                    // over other candidates, and within the chosen group the shortest name wins.
                    // MinBy yields null when there are no candidates.
                    var ziPFiles = candidates.Where(file => string.Equals(Path.GetExtension(file), ".ZIP", 
                        StringComparison.InvariantCultureIgnoreCase)).ToList();
                    if (ziPFiles.Any())
                    {
                        return ziPFiles.MinBy(c=>c.Length);
                    }

                    return candidates.MinBy(c=>c.Length);
                }
            }
            catch (Exception ex)
            {
                log?.Error(
                    $"Exception in:GetNonBHawCWindThatMatchesLoadCase {windFileNames?.Count.ToString() ?? "null"}" +
                    $" :  => {MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers.CallStack.Remove(ex)}");
            }

            return null;
        }

        /// <summary>
        /// Wind speed is the first two digits of the first six-digit window in the name. For
        /// "10006022001" that window is "100060", giving 10. A name with no such window makes
        /// Substring throw on null, which is caught and returned as null.
        /// </summary>
        public static int? GetMeanWindSpeedFromBHawCFileName(string windFile) //Example: 10006022001
        {
            try
            {
                return Convert.ToInt32(FindFirstNLongSubStringOfOnlyDigits(6, windFile).Substring(0, 2), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Wave direction is the first three digits of the first seven-digit window, so a window of
        /// "1800123" gives 180.
        /// </summary>
        public static int? GetWaveDirectionFromBHawCFileName(string windFile)
        {
            try
            {
                return Convert.ToInt32(FindFirstNLongSubStringOfOnlyDigits(7, windFile).Substring(0, 3), CultureInfo.InvariantCulture);

            }
            catch (Exception) 
            {
                return null;
            }
        }

        /// <summary>
        /// Wave seed is the last four digits of the same seven-digit window, so "1800123" parses
        /// "0123" to 123.
        /// </summary>
        public static int? GetWaveSeedFromBHawCFileName(string windFile)
        {
            try
            {
                return Convert.ToInt32(FindFirstNLongSubStringOfOnlyDigits(7, windFile).Substring(3, 4), CultureInfo.InvariantCulture);

            }
            catch (Exception) 
            {
                return null;
            }
        }

        /// <summary>
        /// Wind direction is the last three digits of the second six-digit window. For
        /// "w_120450_005270_" that window is "005270", giving 270.
        /// </summary>
        public static int? GetWindDirectionFromBHawCFileName(string windFile)
        {
            try
            {
                return Convert.ToInt32(FindSecondNLongSubStringOfOnlyDigits(6, windFile).Substring(3, 3), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Yaw error is the first three digits of that second window, giving 5 for "005270".
        /// </summary>
        public static int? GetYawErrorFromBHawCFileName(string windFile)
        {
            try
            {
                return Convert.ToInt32(FindSecondNLongSubStringOfOnlyDigits(6, windFile).Substring(0, 3), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Slides an n-character window from the start and returns the first window made only of
        /// ASCII digits. Returns null when no window tried qualifies.
        /// </summary>
        public static string FindFirstNLongSubStringOfOnlyDigits(int n, string inputString)
        {
            for (var i = 0; i < inputString.Length - n; i++)
            {
                var sub = inputString.Substring(i, n);
                if (IsDigitsOnly(sub))
                {
                    return sub;
                }
            }

            return null;
        }

        /// <summary>
        /// Counts windows, not separate digit runs. In "a1234567_" with n = 6, the first window is
        /// "123456" and the second is "234567", inside the same run. The second window lies in a
        /// later run only when the first run is exactly n digits long.
        /// </summary>
        public static string FindSecondNLongSubStringOfOnlyDigits(int n, string inputString)
        {
            bool foundFirstYet = false;
            for (var i = 0; i < inputString.Length - n; i++)
            {
                var sub = inputString.Substring(i, n);
                if (IsDigitsOnly(sub) & foundFirstYet)
                {
                    return sub;
                }
                if (IsDigitsOnly(sub) & !foundFirstYet)
                {
                    foundFirstYet = true;
                }
            }

            return null;
        }


        /// <summary>
        /// Accepts only ASCII '0' to '9', unlike char.IsDigit. An empty string counts as digits
        /// only.
        /// </summary>
        private static bool IsDigitsOnly(string str)
        {
            return str.All(c => c >= '0' && c <= '9');
        }

        /// <summary>
        /// .dat names carry values at fixed zero-based positions of the name without its extension:
        /// wind speed at 37–38, wave seed at 40–41, wind direction at 43–45, main wave direction at
        /// 47–49 and yaw error at 51–53.
        /// </summary>
        public static int? GetWindSpeedFromDatFileName(string datFile)
        {
            return SubstringFromDatFileName(datFile, 37, 2);
        }

        public static int? GetWaveSeedFromDatFileName(string datFile)
        {
            return SubstringFromDatFileName(datFile, 40, 2);
        }

        public static int? GetWindDirectionFromDatFileName(string datFile)
        {
            return SubstringFromDatFileName(datFile, 43, 3);
        }

        public static int? GetMainWaveDirectionFromDatFileName(string datFile)
        {
            return SubstringFromDatFileName(datFile, 47, 3);
        }


        public static int? GetYawErrorFromDatFileName(string datFile)
        {
            return SubstringFromDatFileName(datFile, 51, 3);
        }

        /// <summary>
        /// Convert.ToInt32 allows a sign and surrounding spaces, so a slice of "-05" gives -5 and "
        /// 7" gives 7. A name that is too short, or a slice that is not numeric, yields null.
        /// </summary>
        private static int? SubstringFromDatFileName(string datFile, int startIndex, int length)
        {
            try
            {
                return Convert.ToInt32(Path.GetFileNameWithoutExtension(datFile).Substring(startIndex, length),
                    CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
