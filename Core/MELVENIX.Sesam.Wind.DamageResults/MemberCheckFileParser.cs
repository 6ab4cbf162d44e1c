/*
 * Reads a fixed-column text report line by line and turns member check entries into records of
 * beam, load case, position, outcome, utilization and section. Long lines pass through a two-line
 * window, and each long line takes its numbers from the line two steps back and its section name
 * from the line just before it. A line with a form feed starts a stretch of ignored lines that
 * lasts until a line of dashes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MELVENIX.Sesam.Wind.DamageResults
{
    public static class MemberCheckFileParser
    {
        public static IList<MemberFileRecord> Parse(string fileToParse)
        {
            var memberCheckRecords = new List<MemberFileRecord>();

            string beamName = string.Empty;

            // Both window strings start as placeholder text longer than 58 characters, so the
            // fixed-column Substring calls below stay in range until two real lines have shifted
            // in.
            string textLineBelow = "If line before is blank/null or contains a lot of dashes, then the next line contains the data we want to parse. So this variable contains this text intentionally, since it neither is blank nor contains a lot of dashes.";
            string textLineAbove = "If line before is blank/null or contains a lot of dashes, then the next line contains the data we want to parse. So this variable contains this text intentionally, since it neither is blank nor contains a lot of dashes.";

            // True only between a form-feed line and the next dash line; while it is true, lines
            // are skipped and the window keeps its contents.
            bool parsing = false;

            using (StreamReader sr = new StreamReader(fileToParse))
            {
                do
                {
                    var line = sr.ReadLine();
                    // A null line just falls through to the EndOfStream check.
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
                            // Lines reaching here are at least 60 characters, so the column
                            // Substring calls are in range. A blank name in columns 1–8 keeps the
                            // last beam name seen, so continuation lines inherit it.
                            string beamNameInLine = line.Substring(1, 8).Trim();
                            if (!string.IsNullOrEmpty(beamNameInLine))
                                beamName = beamNameInLine;

                            // A line counts as a result row only when columns 10–17 of the line
                            // two back hold an integer; otherwise only the window shifts.
                            if (int.TryParse(textLineAbove.Substring(10, 8).Trim(), out int loadCase))
                            {
                                string utilizationString = textLineAbove.Substring(50, 8).Trim();
                                // The parse below uses a fresh NumberFormatInfo, so a period is
                                // the decimal separator whatever the current culture.
                                double utilization;
                                // A field printed as asterisks is given 1000 instead of failing
                                // the parse.
                                if (utilizationString.Contains("*******"))
                                    utilization = 1000; // Arbitrary large number

                                else if (!double.TryParse(utilizationString, NumberStyles.Float, new NumberFormatInfo(), out utilization))
                                {
                                    // A non-numeric utilization drops the row but still shifts the
                                    // window, just as the end of the branch does, so later rows
                                    // stay aligned.
                                    textLineAbove = textLineBelow;
                                    textLineBelow = line;
                                    continue;
                                }

                                // The section name comes from columns 23–30 of the previous line.
                                // If those columns begin with two spaces, the name is taken from
                                // the current line instead.
                                string sectionName = textLineBelow.Substring(23, 8);
                                if (string.IsNullOrEmpty(sectionName) || sectionName.StartsWith("  "))
                                {
                                    sectionName = line.Substring(23, 8);
                                }

                                // Position and outcome come from columns 32–39 and 41–48 of the
                                // line two back, trimmed.
                                memberCheckRecords.Add(new MemberFileRecord(beamName, loadCase, textLineAbove.Substring(32, 8).Trim(), textLineAbove.Substring(41, 8).Trim(),
                                    utilization, sectionName.Trim()));
                            }

                            // Swap out lines
                            textLineAbove = textLineBelow;
                            // The current line becomes the newest window entry; dash lines and
                            // form-feed lines never enter the window.
                            textLineBelow = line;
                            continue; // Start over
                        }
                    }
                } while (!sr.EndOfStream);

                return memberCheckRecords;
            }
        }

        /// <summary>
        /// Record struct, so two records with the same field values compare equal.
        /// </summary>
        public record struct MemberFileRecord(string BeamName, int LoadCase, string Position, string Outcome, double UtilizationFactor, string SectionName);
    }
}
