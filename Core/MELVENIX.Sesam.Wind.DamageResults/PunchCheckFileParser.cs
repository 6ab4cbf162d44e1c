/*
 * Reads a fixed-column punch check report and returns one record per joint check, holding joint,
 * brace, chord, load case, outcome and utilization. Long lines pass through a two-line window:
 * each long line takes its numeric data from the line two back and its chord name from the line
 * just before. A form-feed line starts a stretch of ignored lines that ends at a dashed line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MELVENIX.Sesam.Wind.DamageResults
{
    public static class PunchCheckFileParser
    {
        public static List<PunchCheckRecord> Parse(string fileToParse)
        {
            var punchCheckRecords = new List<PunchCheckRecord>();

            // The placeholder strings are longer than 58 characters, so the Substring calls stay
            // in range until two real lines have shifted in.
            string utilizationLineBelow = "If line before is blank/null or contains a lot of dashes, then the next line contains the data we want to parse. So this variable contains this text intentionally, since it neither is blank nor contains a lot of dashes.";
            string utilizationLineAbove = "If line before is blank/null or contains a lot of dashes, then the next line contains the data we want to parse. So this variable contains this text intentionally, since it neither is blank nor contains a lot of dashes.";

            // Set by a form-feed line and cleared by a dashed line; while it is set, lines are
            // skipped and the window keeps its contents.
            bool parsing = false;

            using (StreamReader sr = new StreamReader(fileToParse))
            {
                do
                {
                    var line = sr.ReadLine();
                    // A null line ends nothing by itself; the loop stops only on EndOfStream.
                    if (line == null) continue;

                    // Exit parsing if these conditions are met
                    else if (line.Contains("--------------------------------------------------------"))
                        parsing = false;

                    // If not in parse mode, do further checking
                    else if (parsing == false)
                    {
                        // Enable parsing if these conditions are met
                        if (line.Contains('\f'))
                            parsing = true;

                        // Continue if line is smaller than 60 characters
                        else if (line.Length < 60)
                            continue;

                        // Parse this line
                        else
                        {
                            // The load case sits in columns 19–26 of the line two back. A
                            // non-integer there means the line is not a result row, and only the
                            // window shifts.
                            if (int.TryParse(utilizationLineAbove.Substring(19, 8).Trim(), out int loadCase))
                            {
                                string utilizationString = utilizationLineAbove.Substring(50, 8).Trim();
                                double utilization;
                                // A failed parse only suppresses the record; the chord lookup
                                // still runs and the window still shifts.
                                bool utilizationParsed = true;
                                // Asterisk overflow becomes 1000 rather than a parse failure.
                                if (utilizationString.Contains("*******"))
                                    utilization = 1000; // Arbitrary large number

                                else if (!double.TryParse(utilizationString, NumberStyles.Float, new NumberFormatInfo(), out utilization))
                                    utilizationParsed = false;


                                // The chord name is in columns 10–17 of the previous line, or of
                                // the current line when those columns are blank. The current line
                                // has at least 60 characters, so the fallback is in range.
                                string chord = utilizationLineBelow.Substring(10, 8).Trim();
                                if (string.IsNullOrEmpty(chord))
                                {
                                    chord = line.Substring(10, 8).Trim();
                                }


                                // Joint name, brace name and outcome come from columns 1–8, 10–17
                                // and 41–48 of the line two back.
                                if (utilizationParsed)
                                punchCheckRecords.Add(new PunchCheckRecord(
                                    utilizationLineAbove.Substring(1, 8).Trim(), 
                                    utilizationLineAbove.Substring(10, 8).Trim(),
                                    chord,
                                    loadCase, 
                                    utilizationLineAbove.Substring(41, 8).Trim(),
                                    utilization));
                            }

                            // Swap out lines
                            utilizationLineAbove = utilizationLineBelow;
                            // Only long lines handled in this branch enter the window.
                            utilizationLineBelow = line;
                            continue; // Start over
                        }
                    }
                } while (!sr.EndOfStream);

                return punchCheckRecords;
            }
        }

        /// <summary>
        /// Record struct, so two records with the same field values compare equal.
        /// </summary>
        public record struct PunchCheckRecord(string JointName, string BraceName, string ChordName, int LoadCase, string Outcome, double UtilizationFactor);
    }
}
