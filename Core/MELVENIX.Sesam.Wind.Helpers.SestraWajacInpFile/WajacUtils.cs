/*
 * Reads a Wajac.INP input file as cards keyed by name and derives two settings from it. The wave
 * type depends on which wave cards are present, and impact loads are requested when the IMPT card
 * has a non-zero time step. GetWajacInputSpecification reads the file once and feeds both checks,
 * while the single-purpose public methods each read the file themselves.
 */
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Wind.Common;
using System;
using System.Globalization;
using System.IO;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.Helpers.SestraWajacInpFile
{
    public static class WajacUtils
    {
        /// <summary>
        /// Reads the Wajac.INP file and returns the wave type and impact loads requested in Wajac.INP, as a tuple.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>(WajacWaveType waveType, bool impactLoads).</returns>
        public static (WajacWaveType waveType, bool impactLoads) GetWajacInputSpecification(string filePath)
        {
            // A blank path or missing file falls back to regular waves without impact loads, after
            // logging an error.
            if (string.IsNullOrWhiteSpace(filePath) || !System.IO.File.Exists(filePath))
            {
                Log.Error($"Unable to find Wajac.INP file! Requested file: {filePath}");
                return (WajacWaveType.Regular, false);
            }

            Dictionary<string, List<string>> cards = InpFileReader.Read(filePath);


            return (CheckWaveType(cards), IsImpactLoadsRequested(cards));
        }

        /// <summary>
        /// Detects wave type (regular, irregular or hybrid) from the Wajac.INP file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>Regular, irregular, hybrid or hybrid with wave.</returns>
        public static WajacWaveType GetWaveType(string filePath)
        {
            // Only an empty path is screened here; whether the file exists is left to
            // InpFileReader.Read.
            if (string.IsNullOrEmpty(filePath))
                return WajacWaveType.Regular;
            return CheckWaveType(InpFileReader.Read(filePath));
        }

        /// <summary>
        /// Detects impact load request from the Wajac.INP file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public static bool IsImpactLoadsRequested(string filePath)
        {
            return IsImpactLoadsRequested(InpFileReader.Read(filePath));
        }

        /// <summary>
        /// A null card map counts as regular waves.
        /// </summary>
        private static WajacWaveType CheckWaveType(Dictionary<string, List<string>> cards)
        {
            if (cards == null)
                return WajacWaveType.Regular;

            // Irregular takes precedence: SEAOPT or SEA wins even when LOASIM or SEASIM are also
            // present.
            if (cards.ContainsKey("SEAOPT") || cards.ContainsKey("SEA"))
                return WajacWaveType.Irregular;

            // A hybrid simulation becomes HybridWithWave when a WAVC card is present too.
            if (cards.ContainsKey("LOASIM") || cards.ContainsKey("SEASIM"))
                if (!cards.ContainsKey("WAVC"))
                    return WajacWaveType.Hybrid;
                else
                    return WajacWaveType.HybridWithWave;
            return WajacWaveType.Regular;
        }

        private static bool IsImpactLoadsRequested(IReadOnlyDictionary<string, List<string>> cards)
        {
            double GetImpactLoadsTimeStepValue(string imptCommandContent)
            {
                try
                {
                    // The time step is the last 9 characters of the card text, or the whole text
                    // if it is shorter.
                    int Length = System.Math.Min(imptCommandContent.Length, 9);

                    string timeStepText = imptCommandContent.Substring(imptCommandContent.Length - Length).Trim();

                    // A trailing '.' gets a '0' appended, e.g. "0." becomes "0.0"; an all-blank
                    // tail throws on the index and ends in the catch.
                    if (timeStepText[^1] == '.')
                        timeStepText += "0";

                    if (Double.TryParse(timeStepText.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                        return result;
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }

                // Returned after a parse failure or exception; because it is non-zero, the caller
                // reports impact loads as requested.
                return -1;
            }

            // No IMPT card, or no cards at all, means no impact loads; only the card's first entry
            // is examined.
            if (cards == null || !cards.TryGetValue("IMPT", out List<string> impactLoadsCardContent))
                return false;
            // Any time step other than exactly 0 counts as a request, e.g. "0.0" gives false and
            // "0.01" gives true.
            return GetImpactLoadsTimeStepValue(impactLoadsCardContent[0]) != 0;
        }
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);
    }
}
