/*
 * Rewrites S-files in place. Each Modify method reads all lines, edits fixed-column fields of
 * lines that start with LOHI, LCOM, TOUT or SCAL, and writes the whole file back, so several
 * modifications can be applied one after another to the same file. Values go into right-aligned
 * fields CardValueLength characters wide. Several methods log errors and rethrow them as
 * ApplicationException. GetCardLines extracts a card's line together with its continuation lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Helpers.String;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.SFile
{
    public static class SFileHelper
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);
        /// <summary>
        /// Width of one fixed-column card field. Values are right-aligned to it with PadLeft, which
        /// never shortens a longer value.
        /// </summary>
        private const int CardValueLength = 10;
        private const int MaxScalingFactorDecimals = 7;

        /// <summary>
        /// Shorthand that only blanks index 17 of LOHI lines and leaves TOUT lines untouched.
        /// </summary>
        public static void ModifySfileForDynamicAnalyses(string loadFilePath)
        {
            ModifySfileForDynamicAnalyses(loadFilePath, false, 0, 0, 0);
        }

        public static void ModifySfileForDynamicAnalyses(string sFilePath, bool addOrReplaceTout, double firstPointInTime, double timeIncrement, double lastPointInTime)
        {
            try
            {
                // This check sits inside the try, so a missing file surfaces as
                // ApplicationException carrying the logged message, not as FileNotFoundException.
                if (!File.Exists(sFilePath)) throw new FileNotFoundException("S-File does not exist in given location: " + sFilePath);
                var newContents = string.Empty;

                var contents = File.ReadAllLines(sFilePath);
                foreach (var line in contents)
                {
                    // When a TOUT line is to be added, any existing TOUT line is dropped here. A
                    // new one is written directly after each LOHI line instead.
                    if (line.StartsWith("TOUT") & addOrReplaceTout) continue;
                    if (!line.StartsWith("LOHI")) newContents += line;
                    else
                    {
                        if (!addOrReplaceTout)
                        {
                            // Keeps the first 17 characters, blanks the character at index 17 and
                            // keeps the rest. A LOHI line shorter than 18 characters makes
                            // Substring throw.
                            newContents += line.Substring(0, 17) + " " + line.Substring(18);
                        }
                        else
                        {
                            // Besides blanking index 17, this overwrites indices 33-34 with "1.".
                            // The line must be at least 35 characters long.
                            newContents += line.Substring(0, 17) + " " + line.Substring(18, 15) + "1." + line.Substring(35);
                        }

                        if (addOrReplaceTout)
                        {
                            newContents += Environment.NewLine;
                            // Three 10-character fields follow the fixed prefix. For example,
                            // first 0, increment 0.05 and last 600 give "       0.0      0.05
                            // 600.0".
                            var toutContent = "TOUT    1.                  2." + DoubleToText(firstPointInTime) + DoubleToText(timeIncrement) + DoubleToText(lastPointInTime);
                            newContents += toutContent;
                        }
                    }

                    // Every output line, the last one included, gets a newline, because
                    // ReadAllLines returned the lines without their terminators.
                    newContents += Environment.NewLine;
                }

                // The file is written only after all lines are processed, so a failure partway
                // through the loop leaves the original unchanged.
                File.WriteAllText(sFilePath, newContents);
            }
            catch (Exception ex)
            {
                var exMessage = Log.Debug(ex);
                Log.Error("ModifySfileForDynamicAnalyses " + exMessage);
                throw new ApplicationException(exMessage);
            }
        }

        public static string DoubleToText(double d)
        {
            // Whole numbers get exactly one decimal (3 → "3.0") and other values use the general
            // form (0.25 → "0.25"). Both use invariant culture, so the separator is a dot before
            // padding to 10.
            var format = d == Math.Truncate(d) ? "{0:0.0}" : "{0:G}";
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, d).PadLeft(CardValueLength);
        }

        /// <summary>
        /// For handling of S-file produced by WIND-internal SESTRA S-file methods
        /// </summary>
        public static void DeleteSFile(string sFilePath)
        {
            try
            {
                File.Delete(sFilePath);
            }
            catch (Exception ex)
            {
                string exMessage = Log.Debug(ex);
                Log.Error("DeleteSFile " + exMessage);
                throw new ApplicationException(exMessage);
            }
        }

        /// <summary>
        /// Only designed to be used on a file created by the SESTRA S-file methods
        /// </summary>
        public static void ModifySfileForRampUpTime(string sFilePath, bool includeRampUpTime, double rampUpTime, int rampingType)
        {
            try
            {
                if (Log.IsDebugEnabled)
                    Log.Debug($"{nameof(ModifySfileForRampUpTime)} - path: '{sFilePath}'; ramp-up: {rampUpTime}; ramp-up type: {rampingType}");
                // The existence check comes before the includeRampUpTime test, so a missing file
                // throws even when nothing would be changed.
                if (!File.Exists(sFilePath)) throw new FileNotFoundException("S-File does not exist in given location: " + sFilePath);
                if (!includeRampUpTime) return;

                var stringBuilder = new StringBuilder();
                
                var cards = File.ReadAllLines(sFilePath);
                foreach (var card in cards)
                {
                    // Every LCOM line gets its second field set to 1.0, and every existing SCAL
                    // line is dropped, so only the line appended below can remain.
                    if (card.StartsWith("LCOM"))
                    {
                        var newLine = GetLcomLineForScal(card);
                        stringBuilder.AppendLine(newLine);
                    }
                    else if (!card.StartsWith("SCAL"))
                    {
                        stringBuilder.AppendLine(card);
                    }
                }

                // Only ramping types 3 and 4 get a new SCAL line, appended without a trailing
                // newline. Any other type leaves the file with no SCAL line at all.
                if (rampingType is 3 or 4)
                {
                    stringBuilder.Append(GetScalCardLineWithRampUpOption(rampingType, rampUpTime));
                }

                File.WriteAllText(sFilePath, stringBuilder.ToString());
            }
            catch (Exception ex)
            {
                var exMessage = Log.Debug(ex);
                Log.Error("ModifySfileForRampUpTime " + exMessage);
                throw new ApplicationException(exMessage, ex);
            }
        }

        public static void ModifySfileToNeitherRampUpNorStaticEquilibrium(string sFilePath)
        {
            try
            {
                if (!File.Exists(sFilePath)) throw new FileNotFoundException("S-File does not exist in given location: " + sFilePath);

                var stringBuilder = new StringBuilder();
                
                var cards = File.ReadAllLines(sFilePath);
                foreach (var card in cards)
                {
                    // LOHI       1.         1.         0. 1.0
                    if (card.StartsWith("LOHI"))
                    {
                        // Overwrites characters 10-14 of the LOHI line with "   0.". The line must
                        // be at least 15 characters long.
                        var newLine = card.Substring(0, 10) + "   0." + card.Substring(15);
                        stringBuilder.AppendLine(newLine);
                    }
                    else if (card.StartsWith("LCOM"))
                    {
                        // LCOM's second field becomes 0.0, the counterpart of the 1.0 written by
                        // the ramp-up path.
                        var newLine = GetLcomLineForNoneScal(card);
                        stringBuilder.AppendLine(newLine);
                    }
                    else
                    {
                        stringBuilder.AppendLine(card);
                    }
                }

                File.WriteAllText(sFilePath, stringBuilder.ToString());
            }
            catch (Exception ex)
            {
                var exMessage = Log.Debug(ex);
                Log.Error("ModifySfileToNeitherRampUpNorStaticEquilibrium " + exMessage);
                throw new ApplicationException(exMessage, ex);
            }
        }

        public static void ModifySFileForStaticEquilibrium(string sFilePath, bool useStaticEquilibrium)
        {
            // Five characters, the same width as the span at indices 10-14 that it replaces in
            // each LOHI line.
            const string preStaticEquilibriumLohiInsert = "  -1.";

            // Nothing is checked or wrapped here, so a missing file raises FileNotFoundException
            // from ReadAllLines directly.
            if (!useStaticEquilibrium) return;

            var stringBuilder = new StringBuilder();
                
            var cards = File.ReadAllLines(sFilePath);
            foreach (var card in cards)
            {
                if (card.StartsWith("LOHI"))
                {
                    var newLine = card.Substring(0, 10) + preStaticEquilibriumLohiInsert + card.Substring(15);
                    stringBuilder.AppendLine(newLine);
                }
                else
                {
                    stringBuilder.AppendLine(card);
                }
            }

            File.WriteAllText(sFilePath, stringBuilder.ToString());
        }

        internal static string GetLcomLineForScal(string sfileLine)
        {
            var newLcomPart = GetPaddedFemCardValue("1.0");
            // Passes offset CardValueLength and width CardValueLength to ReplaceAtIndex, together
            // with "1.0" right-aligned to 10 characters.
            return sfileLine.ReplaceAtIndex(CardValueLength, CardValueLength, newLcomPart);
        }

        internal static string GetLcomLineForNoneScal(string sfileLine)
        {
            var newLcomPart = GetPaddedFemCardValue("0.0");
            return sfileLine.ReplaceAtIndex(10, 10, newLcomPart);
        }

        /// <summary>
        /// Ramp up either Time or Mass. Templates for Time and Mass are copied from a SESTRA LoasimCreator output S-File.
        /// </summary>
        private static string GetScalCardLineWithRampUpOption(int ramUpOption, double timeValue)
        {
            // For option 3 this starts "SCAL   1.0                 3.0". Then come ten spaces as
            // an empty field, then the time formatted by Formatting.GetFormattedNumber with
            // MaxScalingFactorDecimals and right-aligned to 10.
            var resultString =
                new StringBuilder($"SCAL   1.0                 {ramUpOption}.0");

            resultString.Append(GetPaddedFemCardValue(" "));
            var cardValue = Formatting.GetFormattedNumber(timeValue, MaxScalingFactorDecimals);
            resultString.Append(GetPaddedFemCardValue(cardValue));

            return resultString.ToString();
        }

        private static string GetPaddedFemCardValue(string value) => value.PadLeft(CardValueLength);

        public static List<string> GetCardLines(string sfilePath, string card)
        {
            var genericLine = new List<string>();
            var lines = File.ReadAllLines(sfilePath);
            // True while the lines being read belong to a matching card, meaning its first line
            // and the following lines that start with three spaces.
            var inLoaBlock = false;
            foreach (var line in lines)
            {
                // Any line starting with the card name opens a block. For card LOHI, the lines
                // LOHI, "   1.", TOUT, "   2." yield only the first two.
                if (line.StartsWith(card))
                {
                    genericLine.Add(line);
                    inLoaBlock = true;
                }
                else if (line.StartsWith("   ") & inLoaBlock)
                {
                    genericLine.Add(line);
                }
                else
                {
                    inLoaBlock = false;
                }
            }
            return genericLine;
        }
    }
}
