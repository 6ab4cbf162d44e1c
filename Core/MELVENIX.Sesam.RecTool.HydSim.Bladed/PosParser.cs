/*
 * Reads a text file of '#' header lines, each followed by rows of three comma-separated numbers,
 * and groups the rows under the most recent header. One special header instead marks that the next
 * non-blank line holds the start time. That value is returned as StartTime, which is null if the
 * header never appears. Lines are trimmed and blank ones are skipped. An exception is raised for
 * data before any header, rows without exactly three values, or values that do not parse as
 * invariant-culture floats.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace MELVENIX.Sesam.RecTool.HydSim.Bladed
{
    public static class PosParser
    {
        public static (Dictionary<string, List<(double ForceX, double ForceY, double ForceZ)>> Data, double? StartTime) ParseFile(string filePath)
        {
            Dictionary<string, List<(double ForceX, double ForceY, double ForceZ)>> posFileData = new Dictionary<string, List<(double ForceX, double ForceY, double ForceZ)>>();
            double? startTime = default;

            string currentSection = null;
            bool readStartTimeNextLine = false;

            foreach (var rawLine in File.ReadLines(filePath))
            {
                var line = rawLine.Trim();
                if (string.IsNullOrWhiteSpace(line))
                    continue;

                if (line.StartsWith('#'))
                {
                    // The text after '#' is trimmed, so '#  Name' and '#Name' give the same key.
                    string sectionHeader = line.Substring(1).Trim();

                    if (sectionHeader == "Time to start recording output (seconds)")
                    {
                        readStartTimeNextLine = true;
                        // Clearing the section means any data row after the start-time value and
                        // before another header throws.
                        currentSection = null;
                    }
                    else
                    {
                        currentSection = sectionHeader;
                        readStartTimeNextLine = false;
                        // A repeated header replaces its list, discarding the rows collected under
                        // the earlier occurrence.
                        posFileData[currentSection] = new List<(double ForceX, double ForceY, double ForceZ)>(); // Initialize each data list with empty value.
                    }
                }
                else if (readStartTimeNextLine)
                {
                    // double.Parse throws FormatException on a malformed value; a later start-time
                    // header overwrites this one.
                    startTime = double.Parse(line, CultureInfo.InvariantCulture);
                    readStartTimeNextLine = false;
                }
                else
                {
                    if (currentSection == null)
                        throw new InvalidOperationException("Data found before any section header.");

                    // Example: '1.5, -2, 3e2' becomes (1.5, -2, 300).
                    var parts = line.Split(',', StringSplitOptions.TrimEntries);
                    if (parts.Length != 3)
                        throw new FormatException("Expected three comma-separated values.");

                    if (!double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double forceX) ||
                        !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double forceY) ||
                        !double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double forceZ))
                    {
                        throw new FormatException("Invalid numerical format in the coordinate data.");
                    }

                    (double ForceX, double ForceY, double ForceZ) currentCoords = (forceX, forceY, forceZ);
                    posFileData[currentSection].Add(currentCoords);
                }
            }

            return (posFileData, startTime);
        }
    }
}
