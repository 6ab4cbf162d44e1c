/*
 * Converts time series of six force and moment channels from two text formats into a tab-separated
 * output of time plus six values, each written in fixed scientific notation. For
 * whitespace-separated .dat input, Convert(string, string, bool) derives the matching .sel path
 * and asks GetChannels for 1-based column numbers. The three-argument Convert then reads each row,
 * remaps the axes and scales the values through ConvertToSesamCoordinates, and writes them out.
 * For comma-separated VTS input, ConvertToVts gets column numbers from GetChannelsForVts, checks
 * them with CheckChannels, and flips signs through ConvertVTSToSesamCoordinates. Failures are
 * logged and returned as message strings instead of thrown, except in GenerateWindFileName, which
 * rethrows.
 */
using MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;
using log4net;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;


namespace MELVENIX.Sesam.Wind.Converters.BHawCToWind
{
    /// <summary>
    /// Holds one load case's name and five numeric settings as settable properties, with no
    /// validation or logic of its own.
    /// </summary>
    public class BHawCSimplifiedLoadCase
    {
        public string Name { get; set; }
        public double WindDirection { get; set; }
        public double WindSpeed { get; set; }
        public double MainWaveDirection { get; set; }
        public double WaveSeed { get; set; }
        public double YawError { get; set; }
    }

    public class BHawCToWindConverter
    {
        /// <summary>
        /// Every use is written as log?., so a null logger would only skip the logging and never
        /// cause an exception of its own.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(typeof(BHawCToWindConverter));
        public BHawCToWindConverter() { }

        /// <summary>
        /// Applied to all six values in ConvertToSesamCoordinates, so forces and moments are both
        /// multiplied by it; for example, 2.5 becomes 2500.
        /// </summary>
        private const double FromKiloNewtonToNewton = 1000;

        /// <summary>
        /// String.Replace changes every ".dat" in the whole path, not only the extension, when the
        /// .sel path is built. GetChannels returns null only when it throws. Labels it cannot find
        /// come back as column 0, and the three-argument Convert then fails on index -1 and reports
        /// it through its own catch.
        /// </summary>
        public string Convert(string bhawcFile, string windFile, bool useE2n1 = false)
        {
            try
            {
                var channels = GetChannels(bhawcFile.Replace(".dat", ".sel"), useE2n1);
                if (channels == null) return $"Could not read {bhawcFile.Replace(".dat", ".sel")} correctly.";

                return Convert(bhawcFile, windFile, channels);
            }
            catch (Exception ex)
            {
                log?.Error($"Exception in:{MethodBase.GetCurrentMethod().Name} {bhawcFile ?? "null"}, {windFile ?? "null"}, {useE2n1} => {CallStack.Remove(ex)}");
                return "Could not convert " + bhawcFile + ". Exception: " + CallStack.Remove(ex);
            }
        }

        /// <summary>
        /// The tuple holds 1-based column numbers in the order Fx, Fy, Fz, Mx, My, Mz. Any row that
        /// cannot be split or parsed aborts the whole run with an error message. Rows already
        /// written remain in the output file, because disposing the writer flushes them.
        /// </summary>
        public string Convert(string bhawcFile, string windFile, Tuple<int, int, int, int, int, int> channels)
        {
            try
            {
                // These three values carry the output time across rows; newDispTime is what gets
                // written, and previousDispTime is the raw time of the prior row.
                bool first = true;
                double previousDispTime = 0;
                double newDispTime = 0;
                using (var sr = new System.IO.StreamReader(bhawcFile))
                {
                    using (var sw = new StreamWriter(windFile))
                    {
                        while (!sr.EndOfStream)
                        {
                            string line = sr.ReadLine();
                            if (line != null)
                            {
                                // Empty entries are dropped after Split, so a run of spaces of any
                                // length counts as a single separator and column positions hold.
                                string[] splitLine = line.Trim().Replace("  ", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                // Column 1 is always read as the raw time, whatever the channel
                                // numbers are.
                                double dispTime = System.Convert.ToDouble(splitLine[0], CultureInfo.InvariantCulture);

                                //Jumps back to 0 halfway so we need to reset the last value to get a complete line.
                                if (first) first = false;
                                else newDispTime += Math.Abs(Math.Abs(dispTime) - Math.Abs(previousDispTime));
                                // The output time starts at 0, whatever the first raw time is, and
                                // grows by the absolute difference of absolute times, so it never
                                // decreases. For example, raw times 0.1, 0.2, 0.0 give output 0,
                                // 0.1, 0.3.
                                previousDispTime = dispTime;

                                // Channel numbers are 1-based, hence the -1. A channel left at 0
                                // by GetChannels indexes -1 and throws.
                                var originalForcesAndMoments = new Tuple<double, double, double, double, double, double>(
                                    System.Convert.ToDouble(splitLine[channels.Item1 - 1], CultureInfo.InvariantCulture),
                                    System.Convert.ToDouble(splitLine[channels.Item2 - 1], CultureInfo.InvariantCulture),
                                    System.Convert.ToDouble(splitLine[channels.Item3 - 1], CultureInfo.InvariantCulture),
                                    System.Convert.ToDouble(splitLine[channels.Item4 - 1], CultureInfo.InvariantCulture),
                                    System.Convert.ToDouble(splitLine[channels.Item5 - 1], CultureInfo.InvariantCulture),
                                    System.Convert.ToDouble(splitLine[channels.Item6 - 1], CultureInfo.InvariantCulture)
                                );

                                var convertedForcesAndMoments = ConvertToSesamCoordinates(originalForcesAndMoments);
                                // Each row has seven tab-separated fields, each at least 15
                                // characters wide because of ToFitInSinFormat.
                                sw.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}",
                                    ToFitInSinFormat(newDispTime), ToFitInSinFormat(convertedForcesAndMoments.Item1), ToFitInSinFormat(convertedForcesAndMoments.Item2),
                                    ToFitInSinFormat(convertedForcesAndMoments.Item3), ToFitInSinFormat(convertedForcesAndMoments.Item4), ToFitInSinFormat(convertedForcesAndMoments.Item5),
                                    ToFitInSinFormat(convertedForcesAndMoments.Item6)
                                );
                            }
                        }
                    }
                }
                return "Converted to " + windFile;
            }
            catch (Exception ex)
            {
                log?.Error($"Exception in:{MethodBase.GetCurrentMethod().Name} {bhawcFile ?? "null"}, {windFile ?? "null"} => {CallStack.Remove(ex)}");
                return "Could not convert " + bhawcFile + ". Exception: " + CallStack.Remove(ex);
            }

        }

        /// <summary>
        /// Swaps x and y, negates z, and applies the same pattern to forces and moments while
        /// scaling all six by 1000. For example, (1, 2, 3, 4, 5, 6) becomes (2000, 1000, -3000,
        /// 5000, 4000, -6000). A null argument is caught and gives null, and the caller then fails
        /// inside its own try block.
        /// </summary>
        public Tuple<double, double, double, double, double, double> ConvertToSesamCoordinates(Tuple<double, double, double, double, double, double> bhawcForcesAndMoments)
        {
            try
            {
                return new Tuple<double, double, double, double, double, double>(
                    bhawcForcesAndMoments.Item2 * FromKiloNewtonToNewton,
                    bhawcForcesAndMoments.Item1 * FromKiloNewtonToNewton,
                    -bhawcForcesAndMoments.Item3 * FromKiloNewtonToNewton,
                    bhawcForcesAndMoments.Item5 * FromKiloNewtonToNewton,
                    bhawcForcesAndMoments.Item4 * FromKiloNewtonToNewton,
                    -bhawcForcesAndMoments.Item6 * FromKiloNewtonToNewton
                );
            }
            catch (Exception ex)
            {
                log?.Error($"Exception in:{MethodBase.GetCurrentMethod().Name} => {CallStack.Remove(ex)}");
                return null;
            }

        }


        /// <summary>
        /// Column numbering begins at the first line that contains "1", "Time" and "t"; that line
        /// counts as column 1. Each later non-blank line adds one, so the Nth non-blank line from
        /// there, counting the time line, is column N. A label match takes the current count, and a
        /// later match overwrites an earlier one. Labels never matched stay 0, and null is returned
        /// only when reading throws, for example on a missing file.
        /// </summary>
        public Tuple<int, int, int, int, int, int> GetChannels(string bhawcSelFile, bool useE2n1 = false)
        {
            int indexOfColumnFx = 0;
            int indexOfColumnFy = 0;
            int indexOfColumnFz = 0;
            int indexOfColumnMx = 0;
            int indexOfColumnMy = 0;
            int indexOfColumnMz = 0;
            int columnIndex = 0;
            bool startIndexing = false;


            try
            {
                using (var sr = new StreamReader(bhawcSelFile))
                {
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();
                        if (line == null) continue;

                        if (!startIndexing && line.Contains("1") && line.Contains("Time") && line.Contains("t"))
                        {
                            startIndexing = true;
                            columnIndex = 1;
                            continue;
                        }

                        // The counter is raised before the label checks below, so a matching line
                        // is given its own position, not the previous one's.
                        if (startIndexing && !string.IsNullOrWhiteSpace(line.Trim())) columnIndex++;

                        // The flag only chooses which of the two element strings must appear on
                        // the same line as the channel name.
                        var searchElement = useE2n1 ? "e.1n1" : "e.1n2";
                        // The trailing space in each key means the name must be followed by a
                        // space on that line. Matches on lines before the time line record column
                        // 0.
                        if (line.Contains("Ft_x ") && line.Contains(searchElement)) indexOfColumnFx = System.Convert.ToInt32(columnIndex, CultureInfo.InvariantCulture);
                        if (line.Contains("Ft_y ") && line.Contains(searchElement)) indexOfColumnFy = System.Convert.ToInt32(columnIndex, CultureInfo.InvariantCulture);
                        if (line.Contains("Ft_z ") && line.Contains(searchElement)) indexOfColumnFz = System.Convert.ToInt32(columnIndex, CultureInfo.InvariantCulture);
                        if (line.Contains("Mt_x ") && line.Contains(searchElement)) indexOfColumnMx = System.Convert.ToInt32(columnIndex, CultureInfo.InvariantCulture);
                        if (line.Contains("Mt_y ") && line.Contains(searchElement)) indexOfColumnMy = System.Convert.ToInt32(columnIndex, CultureInfo.InvariantCulture);
                        if (line.Contains("Mt_z ") && line.Contains(searchElement)) indexOfColumnMz = System.Convert.ToInt32(columnIndex, CultureInfo.InvariantCulture);
                    }
                }

                return new Tuple<int, int, int, int, int, int>(indexOfColumnFx, indexOfColumnFy, indexOfColumnFz, indexOfColumnMx, indexOfColumnMy, indexOfColumnMz);
            }
            catch (Exception ex)
            {
                log?.Error($"Exception in:{MethodBase.GetCurrentMethod().Name}  {bhawcSelFile}, {useE2n1} => {CallStack.Remove(ex)}");
                return null;
            }

        }

        /// <summary>
        /// Scans for a line that starts with "#DESCR" and contains "time,", then splits it on
        /// commas and locates each channel with GetIndexOfColumn. The loop stops after the first
        /// such line that yields at least one channel; a header line that yields none lets the scan
        /// go on to the next one. Channels not found stay 0, and null is returned only on an
        /// exception.
        /// </summary>
        public Tuple<int, int, int, int, int, int> GetChannelsForVts(string tffFile)
        {
            try
            {
                int indexOfColumnFx = 0;
                int indexOfColumnFy = 0;
                int indexOfColumnFz = 0;
                int indexOfColumnMx = 0;
                int indexOfColumnMy = 0;
                int indexOfColumnMz = 0;
                bool headerFound = false;


                using (var sr = new StreamReader(tffFile))
                {
                    while (!sr.EndOfStream && !headerFound)
                    {
                        string line = sr.ReadLine();
                        if (line == null || !line.StartsWith("#DESCR") || !line.Contains("time,")) continue;
                        string[] columns = line.Split(',');

                        int columnNumber = GetIndexOfColumn(columns, "FX");
                        // GetIndexOfColumn signals a miss with -1, so only positive results
                        // replace the default 0.
                        if (columnNumber > 0) indexOfColumnFx = System.Convert.ToInt32(columnNumber, CultureInfo.InvariantCulture);

                        columnNumber = GetIndexOfColumn(columns, "FY");
                        if (columnNumber > 0) indexOfColumnFy = System.Convert.ToInt32(columnNumber, CultureInfo.InvariantCulture);

                        columnNumber = GetIndexOfColumn(columns, "FZ");
                        if (columnNumber > 0) indexOfColumnFz = System.Convert.ToInt32(columnNumber, CultureInfo.InvariantCulture);

                        columnNumber = GetIndexOfColumn(columns, "MX");
                        if (columnNumber > 0) indexOfColumnMx = System.Convert.ToInt32(columnNumber, CultureInfo.InvariantCulture);

                        columnNumber = GetIndexOfColumn(columns, "MY");
                        if (columnNumber > 0) indexOfColumnMy = System.Convert.ToInt32(columnNumber, CultureInfo.InvariantCulture);

                        columnNumber = GetIndexOfColumn(columns, "MZ");
                        if (columnNumber > 0) indexOfColumnMz = System.Convert.ToInt32(columnNumber, CultureInfo.InvariantCulture);

                        if (indexOfColumnFx > 0 || indexOfColumnFy > 0 || indexOfColumnFz > 0 || indexOfColumnMx > 0 || indexOfColumnMy > 0 || indexOfColumnMz > 0) headerFound = true;
                    }
                }

                return new Tuple<int, int, int, int, int, int>(indexOfColumnFx, indexOfColumnFy, indexOfColumnFz, indexOfColumnMx, indexOfColumnMy, indexOfColumnMz);
            }
            catch (Exception ex)
            {
                log?.Error($"Exception in:{MethodBase.GetCurrentMethod().Name} {tffFile ?? "null"} => {CallStack.Remove(ex)}");
                return null;
            }

        }


        /// <summary>
        /// Returns a message when channel detection throws. Zero channels are not caught here but
        /// are rejected by CheckChannels in the overload below.
        /// </summary>
        public string ConvertToVts(string vtsFile, string windFile)
        {
            try
            {
                var channels = GetChannelsForVts(vtsFile);
                if (channels == null) return $"Could not read {vtsFile} correctly.";

                return ConvertToVts(vtsFile, windFile, channels);
            }
            catch (Exception ex)
            {
                log?.Error($"Exception in:{MethodBase.GetCurrentMethod().Name} {vtsFile ?? "null"}, {windFile ?? "null"} => {CallStack.Remove(ex)}");
                return "Could not convert " + vtsFile + ". Exception: " + CallStack.Remove(ex);
            }
        }

        /// <summary>
        /// The check runs first so that bad channel numbers give a readable message instead of an
        /// index exception. Only lines starting with "#TIMVAL" are data. Field 0 is that tag, so
        /// field 1 is the time. Channel numbers are counted over the #DESCR fields, so the two line
        /// types must line up field for field.
        /// </summary>
        public string ConvertToVts(string vtsFile, string windFile, Tuple<int, int, int, int, int, int> channels)
        {
            try
            {
                var checkSuccess = CheckChannels(vtsFile, channels);
                if (!string.IsNullOrEmpty(checkSuccess)) return "Could not convert the file: " + checkSuccess;

                using (var sr = new StreamReader(vtsFile))
                {
                    using (var sw = new StreamWriter(windFile))
                    {
                        while (!sr.EndOfStream)
                        {
                            var line = sr.ReadLine();
                            if (line == null) continue;
                            if (!line.StartsWith("#TIMVAL")) continue;

                            string[] columns = line.Split(',');

                            // Fields are trimmed before parsing because the file puts spaces after
                            // its commas; unlike the .dat path, the raw time is written unchanged.
                            var time = System.Convert.ToDouble(columns[1].Trim(), CultureInfo.InvariantCulture);
                            var originalForcesAndMoments = new Tuple<double, double, double, double, double, double>(
                                System.Convert.ToDouble(columns[channels.Item1 - 1].Trim(), CultureInfo.InvariantCulture),
                                System.Convert.ToDouble(columns[channels.Item2 - 1].Trim(), CultureInfo.InvariantCulture),
                                System.Convert.ToDouble(columns[channels.Item3 - 1].Trim(), CultureInfo.InvariantCulture),
                                System.Convert.ToDouble(columns[channels.Item4 - 1].Trim(), CultureInfo.InvariantCulture),
                                System.Convert.ToDouble(columns[channels.Item5 - 1].Trim(), CultureInfo.InvariantCulture),
                                System.Convert.ToDouble(columns[channels.Item6 - 1].Trim(), CultureInfo.InvariantCulture)
                            );

                            var convertedForcesAndMoments = ConvertVTSToSesamCoordinates(originalForcesAndMoments);

                            sw.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}",
                                ToFitInSinFormat(time), ToFitInSinFormat(convertedForcesAndMoments.Item1), ToFitInSinFormat(convertedForcesAndMoments.Item2),
                                ToFitInSinFormat(convertedForcesAndMoments.Item3), ToFitInSinFormat(convertedForcesAndMoments.Item4), ToFitInSinFormat(convertedForcesAndMoments.Item5),
                                ToFitInSinFormat(convertedForcesAndMoments.Item6)
                            );
                        }
                    }
                }
                return "Converted to " + windFile;
            }
            catch (Exception ex)
            {
                log?.Error($"Exception in:{MethodBase.GetCurrentMethod().Name} {vtsFile ?? "null"}, {windFile ?? "null"} => {CallStack.Remove(ex)}");
                return "Could not convert " + vtsFile + ". Exception: " + CallStack.Remove(ex);
            }
        }

        /// <summary>
        /// Looks only at the first "#TIMVAL" line and requires the smallest and largest of the six
        /// channel numbers to lie within 1 to that line's field count. For example, channels 3 to 8
        /// on a line with 8 fields pass, while any 0 fails. It returns null when the channels pass
        /// or when no "#TIMVAL" line exists. It has no catch, so file errors reach the caller's
        /// handler.
        /// </summary>
        public string CheckChannels(string vtsFile, Tuple<int, int, int, int, int, int> channels)
        {
            using (var sr = new StreamReader(vtsFile))
            {
                bool headerFound = false;
                while (!sr.EndOfStream && !headerFound)
                {
                    var line = sr.ReadLine();
                    if (line == null) continue;
                    if (!line.StartsWith("#TIMVAL")) continue;

                    headerFound = true;
                    string[] columns = line.Split(',');
                    int numberOfColumns = columns.Length;

                    int minColumnIndex = channels.Item1;
                    int maxColumnIndex = channels.Item1;

                    if (channels.Item2 < minColumnIndex) minColumnIndex = channels.Item2;
                    if (channels.Item2 > maxColumnIndex) maxColumnIndex = channels.Item2;

                    if (channels.Item3 < minColumnIndex) minColumnIndex = channels.Item3;
                    if (channels.Item3 > maxColumnIndex) maxColumnIndex = channels.Item3;

                    if (channels.Item4 < minColumnIndex) minColumnIndex = channels.Item4;
                    if (channels.Item4 > maxColumnIndex) maxColumnIndex = channels.Item4;

                    if (channels.Item5 < minColumnIndex) minColumnIndex = channels.Item5;
                    if (channels.Item5 > maxColumnIndex) maxColumnIndex = channels.Item5;

                    if (channels.Item6 < minColumnIndex) minColumnIndex = channels.Item6;
                    if (channels.Item6 > maxColumnIndex) maxColumnIndex = channels.Item6;

                    // One range check on the extremes covers all six channels, because every
                    // channel lies between them.
                    if (minColumnIndex < 1 || maxColumnIndex > numberOfColumns)
                    {
                        return "Invalid column definition";
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Negates the x and y components of both forces and moments, keeps z, and applies no unit
        /// scaling. For example, (1, 2, 3, 4, 5, 6) becomes (-1, -2, 3, -4, -5, 6).
        /// </summary>
        public Tuple<double, double, double, double, double, double> ConvertVTSToSesamCoordinates(Tuple<double, double, double, double, double, double> vtsForcesAndMoments)
        {
            try
            {
                return new Tuple<double, double, double, double, double, double>(
                    -vtsForcesAndMoments.Item1,
                    -vtsForcesAndMoments.Item2,
                    vtsForcesAndMoments.Item3,
                    -vtsForcesAndMoments.Item4,
                    -vtsForcesAndMoments.Item5,
                    vtsForcesAndMoments.Item6
                );
            }
            catch (Exception ex)
            {
                log?.Error($"Exception in:{MethodBase.GetCurrentMethod().Name} => {CallStack.Remove(ex)}");
                return null;
            }

        }

        /// <summary>
        /// Keeps only the file name, dropping the directory, and replaces ".dat" or ".tff" with
        /// ".interface"; for example, a path ending in case1.dat gives "case1.interface".
        /// Path.GetFileName returns null for null input, and the ?. passes that null through
        /// instead of throwing.
        /// </summary>
        public string GenerateWindFileName(string dataFile)
        {
            try
            {
                return Path.GetFileName(dataFile)?.Replace(".dat", ".interface").Replace(".tff", ".interface");
            }
            catch (Exception ex)
            {
                log?.Error($"Exception in:{MethodBase.GetCurrentMethod().Name} {dataFile ?? "null"} => {CallStack.Remove(ex)}");
                throw;
            }
        }

        private static string ToFitInSinFormat(double d)
        {
            // The format gives one leading digit, eight decimals and a signed exponent of at least
            // two digits, always with invariant-culture dots. For example, 1234.5 becomes
            // "1.23450000E+03", 14 characters, and is padded to " 1.23450000E+03". A negative
            // value already fills 15 characters, and a longer string is never cut.
            return String.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", d).PadLeft(15);
        }

        /// <summary>
        /// Returns the 1-based position of the first field that, after its leading spaces are
        /// trimmed, starts with "-- " followed by the lower-cased key; the search ignores case.
        /// Because this is a prefix match, the key also matches longer names that start with it.
        /// For example, fields {"a", " -- Fx"} with key "FX" give 2. It returns -1 when nothing
        /// matches or when the input is null or empty.
        /// </summary>
        private static int GetIndexOfColumn(string[] columns, string key)
        {
            if (columns == null || string.IsNullOrEmpty(key)) return -1;
            string searchKey = "-- " + key.ToLower();

            for (int index = 1; index <= columns.Length; index++)
            {
                string column = columns[index - 1].ToLower();
                if (column.TrimStart(' ').StartsWith(searchKey)) return index;
            }

            return -1;
        }

    }

}
