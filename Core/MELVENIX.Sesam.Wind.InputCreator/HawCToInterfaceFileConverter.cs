/*
 * Converts delimited text time series files in a folder into ".interface" files. Each kept row
 * becomes the time value followed by six force and moment components. Each component is either a
 * column value times a factor or a fixed number. The async entry point lists the matching files
 * and converts them in parallel on a thread-pool task, counting results with Interlocked and
 * collecting messages in a ConcurrentBag shared by all workers. The per-file overload keeps every
 * Nth line, checks that the row has enough columns, and formats values through GetValue and
 * DoubleToString. It deletes its output when a kept row is too short.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.InputCreator
{
    public static class HawCToInterfaceFileConverter
    {
        /// <summary>
        /// The default glob passed to DirectoryInfo.GetFiles when listing input files.
        /// </summary>
        public const string HawCSuffixPattern = "*.dat";
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Takes the text before the first "deg", splits it on '_' and parses the last piece.
        /// Example: "case_270deg.dat" becomes "case_270", then "270", then 270. Any failure returns
        /// 0: a null name, no "deg" (IndexOf gives -1 and Substring throws), or a non-numeric
        /// piece.
        /// </summary>
        public static int GetMainWindDirection(string windFile)
        {
            try
            {
                int sep = windFile.IndexOf("deg", StringComparison.Ordinal);
                string directory = windFile.Substring(0, sep);
                string[] items = directory.Split('_');
                int windDirection = Convert.ToInt32(items[items.Length - 1], CultureInfo.InvariantCulture);
                return windDirection;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// takeEveryNthTimeStep is 1-based
        /// timeColumn, xForceColumn, yForceColumn, xMomentColumn, yMomentColumn and zMomentColumn is 1-based.
        /// </summary>
        public static async Task<(bool Success, ConcurrentBag<string> Messages, int Converted, int NotConverted)> ConvertToInterfaceFile(
            string folderIn,
            string folderOut,
            string filePattern,
            int takeEveryNthTimeStep,
            int timeColumn,
            int windDirection,
            int windForce,
            bool useFixedFx,
            double fxFactor,
            int xForceColumn,
            bool useFixedFy,
            double fyFactor,
            int yForceColumn,
            bool useFixedFz,
            double fzFactor,
            int zForceColumn,
            bool useFixedMx,
            double mxFactor,
            int xMomentColumn,
            bool useFixedMy,
            double myFactor,
            int yMomentColumn,
            bool useFixedMz,
            double mzFactor,
            int zMomentColumn,
            char[] separators)
        {
            // The counters are changed only through Interlocked, because several workers increment
            // them at once.
            int converted = 0;
            int notConverted = 0;
            // Bare file names come back; a null or missing folder gives an empty list, which
            // yields zero conversions.
            var filesInFolder = GetListOfFilesWithCertainFileType(folderIn, filePattern);

            Log.Info(FormattableString.Invariant(
                $"{nameof(ConvertToInterfaceFile)} Converting {filesInFolder.Count}file(s). folderIn: {folderIn}, folderOut: {folderOut}, timeColumn: {timeColumn}, windDirection: {windDirection}, windForce: {windForce}, xForceColumn: {xForceColumn}*{fxFactor}, yForceColumn: {yForceColumn}*{fyFactor}, zForceColumn{zForceColumn}*{fzFactor}, xMomentColumn: {xMomentColumn}*{mxFactor}, yMomentColumn: {yMomentColumn}*{myFactor}, zMomentColumn: {zMomentColumn}*{mzFactor}"));
            var messages = new ConcurrentBag<string>();

            // Input names are joined back onto folderIn, and each output name gets the
            // ".interface" extension in folderOut.
            var fileNames = filesInFolder
                            .Select(Path.GetFileName)
                            .Where(fileName => !string.IsNullOrEmpty(fileName));

            // Parallel.ForEach blocks until every file is done, so it runs inside Task.Run and the
            // awaiting caller's thread stays free.
            await Task.Run(() =>
                Parallel.ForEach(fileNames, windDataFile =>
                {
                    if (ConvertToInterfaceFile(Path.Combine(folderIn, windDataFile),
                                               Path.Combine(folderOut, ApplyMelvenixWindFileEnding(windDataFile)),
                                               takeEveryNthTimeStep, timeColumn, windDirection, windForce,
                                               useFixedFx, fxFactor, xForceColumn,
                                               useFixedFy, fyFactor, yForceColumn,
                                               useFixedFz, fzFactor, zForceColumn,
                                               useFixedMx, mxFactor, xMomentColumn,
                                               useFixedMy, myFactor, yMomentColumn,
                                               useFixedMz, mzFactor, zMomentColumn,
                                               separators, ref messages))
                        Interlocked.Increment(ref converted);
                    else
                        Interlocked.Increment(ref notConverted);
                }));

            // Success is true whenever this returns; per-file failures appear only in NotConverted
            // and Messages.
            return (true, messages, converted, notConverted);
        }

        /// <summary>
        /// Example: "run_0deg.dat" becomes "run_0deg.interface".
        /// </summary>
        public static string ApplyMelvenixWindFileEnding(string windDataFile)
        {
            return Path.ChangeExtension(windDataFile, ".interface");
        }

        /// <summary>
        /// takeEveryNthTimeStep is 1-based
        /// timeColumn, xForceColumn, yForceColumn, xMomentColumn, yMomentColumn and zMomentColumn are 1-based.
        /// </summary>
        public static bool ConvertToInterfaceFile(string fileIn, string fileOut, int takeEveryNthTimeStep, int timeColumn, int windDirection, int windForce,
            bool useFixedFx, double fxFactor, int xForceColumn, 
            bool useFixedFy, double fyFactor, int yForceColumn,
            bool useFixedFz, double fzFactor, int zForceColumn,
            bool useFixedMx, double mxFactor, int xMomentColumn, 
            bool useFixedMy, double myFactor, int yMomentColumn,
            bool useFixedMz, double mzFactor, int zMomentColumn, 
            char[] separators, ref ConcurrentBag<string> messages)
        {
            // Returns true after writing every kept row. Returns false when a kept row lacks a
            // required column, and then deletes the output file. Also returns false on an
            // exception, after adding a message and logging it. It never rethrows, so one bad file
            // does not stop the parallel loop.
            Log.Debug(
                $"{nameof(ConvertToInterfaceFile)} fileIn: {fileIn}, fileOut: {fileOut}, timeColumn: {timeColumn}, windDirection: {windDirection}, windForce: {windForce}, xForceColumn: {xForceColumn}, yForceColumn: {yForceColumn}, xMomentColumn: {xMomentColumn}, yMomentColumn: {yMomentColumn}");
            StreamWriter? streamWriter = null;
            StreamReader? streamReader = null;
            try
            {
                streamReader = FileUtils.StreamWithRetry<StreamReader>(fileIn);

                // Counts the rows written, for the closing debug log only.
                double lines = 0;
                bool windDataRecordsLoss = false;

                // The output is opened before any input is read, so it exists even if the first
                // row fails.
                streamWriter = FileUtils.StreamWriterWithRetry(fileOut, false);
                int nth = takeEveryNthTimeStep;
                while (true) //For each line of haw-file the sequence below will be run
                {
                    string? line = streamReader.ReadLine();
                    if (line == null)
                        break;
                    if (nth == takeEveryNthTimeStep)
                    {
                        // Empty entries are dropped, so runs of separators count as one. Header
                        // lines are processed like data.
                        string[] columns = line.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                        // Fixed components pass index 0 so they never raise the required width.
                        // Example: time in column 1, Fx in column 5 and the rest fixed gives a
                        // maximum index of 4, so a row needs at least 5 columns.
                        if (ThisLineHasEnoughColumns(columns, ConvertToZeroIndexed(timeColumn), useFixedFx ? 0 : ConvertToZeroIndexed(xForceColumn), useFixedFy ? 0 : ConvertToZeroIndexed(yForceColumn), useFixedFz ? 0 : ConvertToZeroIndexed(zForceColumn), useFixedMx ? 0 : ConvertToZeroIndexed(xMomentColumn), useFixedMy ? 0 : ConvertToZeroIndexed(yMomentColumn), useFixedMz ? 0 : ConvertToZeroIndexed(zMomentColumn)))
                        {
                            lines++;
                            if (Log.IsDebugEnabled)
                            {
                                Log.Debug($"{columns[ConvertToZeroIndexed(timeColumn)]}, "+
                                          $"{GetValue(useFixedFx, fxFactor, xForceColumn, columns)}, "+
                                          $"{GetValue(useFixedFy, fyFactor, yForceColumn, columns)}, "+
                                          $"{GetValue(useFixedFz, fzFactor, zForceColumn, columns)}, "+
                                          $"{GetValue(useFixedMx, mxFactor, xMomentColumn, columns)}, "+
                                          $"{GetValue(useFixedMy, myFactor, yMomentColumn, columns)}, "+
                                          $"{GetValue(useFixedMz, mzFactor, zMomentColumn, columns)} ");
                            }

                            // The time text is copied verbatim. The six components follow in
                            // scientific notation, separated by spaces.
                            streamWriter.WriteLine($"{columns[ConvertToZeroIndexed(timeColumn)]} "+
                                                   $"{GetValue(useFixedFx, fxFactor, xForceColumn, columns)} "+
                                                   $"{GetValue(useFixedFy, fyFactor, yForceColumn, columns)} "+
                                                   $"{GetValue(useFixedFz, fzFactor, zForceColumn, columns)} "+
                                                   $"{GetValue(useFixedMx, mxFactor, xMomentColumn, columns)} "+
                                                   $"{GetValue(useFixedMy, myFactor, yMomentColumn, columns)} "+
                                                   $"{GetValue(useFixedMz, mzFactor, zMomentColumn, columns)}");
                        }
                        else
                        {
                            // The first short kept row aborts the whole file. A short row that is
                            // skipped by the Nth-line rule is never checked.
                            messages.Add($"File was not converted: One or more column(s) in the conversion options do(es) not exist in {fileIn}.");
                            windDataRecordsLoss = true;
                            break;
                        }
                        nth = 0;
                    }
                    nth++;
                }
                // Closed before the delete below, so the output is not held open; the second Close
                // in finally has no further effect.
                streamReader.Close();
                streamWriter.Close();

                if (windDataRecordsLoss)
                {
                    TryDelete.File(fileOut);
                    return false;
                }
                Log.Debug($"{nameof(ConvertToInterfaceFile)} Converted: {lines}line(s)");
                return true;
            }
            catch (Exception x)
            {
                messages.Add($"Exception when converting file: {fileIn} to: {fileOut}.");
                Log.Error("ConvertToInterfaceFile Exception: ", x);
                return false;
            }
            finally
            {
                streamWriter?.Close();
                streamReader?.Close();
            }
        }

        /// <summary>
        /// 1-based columnOrFixedValue
        /// </summary>
        public static string GetValue(bool useFixedValue, double factor, int columnOrFixedValue, string[] columns)
        {
            // In fixed mode the integer itself is written and factor is ignored. Otherwise the
            // column text is parsed with the invariant culture and multiplied by factor. Example:
            // "1234.5" with factor 0.001 gives 1.2345, written as "1.23450E+00". A parse failure
            // or missing index is logged and yields the formatted zero.
            try
            {
                return useFixedValue ? DoubleToString(columnOrFixedValue) :
                        DoubleToString(Convert.ToDouble(columns[ConvertToZeroIndexed(columnOrFixedValue)], CultureInfo.InvariantCulture) * factor);
            }
            catch (Exception x)
            {
                Log.Error("GetValue Exception: ", x);
                return DoubleToString(0);
            }
        }

        /// <summary>
        /// columnOrFixedValue is 1-based, but its 0-based value is returned
        /// </summary>
        private static int ConvertToZeroIndexed(int columnOrFixedValue)
        {
            //Incoming parameter is 1-based
            return columnOrFixedValue - 1;
        }

        /// <summary>
        /// Count must exceed the largest zero-based index so that the index exists. Example:
        /// indexes up to 4 need 5 or more columns.
        /// </summary>
        private static bool ThisLineHasEnoughColumns(IReadOnlyCollection<string> columns, int timeColumn,
            int xForceColumn, int yForceColumn, int zForceColumn,
            int xMomentColumn, int yMomentColumn, int zMomentColumn)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{nameof(ThisLineHasEnoughColumns)} {columns.Count} > " +
                          $"Max({timeColumn} {xForceColumn} {yForceColumn} {zForceColumn} {xMomentColumn} {yMomentColumn} {zMomentColumn})");
            }

            return columns.Count > new List<int> { timeColumn, xForceColumn, yForceColumn, zForceColumn, xMomentColumn, yMomentColumn, zMomentColumn }.Max();
        }

        /// <summary>
        /// Returns file names only, without folders. A null or missing path, or a null pattern,
        /// gives an empty list.
        /// </summary>
        private static List<string> GetListOfFilesWithCertainFileType(string path, string fileTypePattern)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{nameof(GetListOfFilesWithCertainFileType)} path: {path}, fileTypePattern: {fileTypePattern}");
            }

            if (path == null)
            {
                Log.Error("Path is null");
                return new List<string>();
            }

            if (!Directory.Exists(path))
            {
                Log.Error($"Path does not exist: '{path}'");
                return new List<string>();
            }

            List<string> result = new List<string>();
            DirectoryInfo di = new DirectoryInfo(path);
            if (fileTypePattern != null)
            {
                FileInfo[] filesInDirectory = di.GetFiles(fileTypePattern);
                result.AddRange(filesInDirectory.Select(fileInDirectory => fileInDirectory.Name));
            }
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{nameof(GetListOfFilesWithCertainFileType)} Returning: {result.Count}file(s)");
            }
            return result;
        }

        /// <summary>
        /// If d>=1e8 then the formatted value of 0 is returned
        /// </summary>
        private static string DoubleToString(double d)
        {
            // Values of 1e8 or more become zero, as does NaN, because the comparison is false for
            // it. Negative values of any size pass. Example: 2.5e8 gives "0.00000E+00". The
            // recursive call with 0 ends at once, since 0 is below the limit.
            return (d < 1e8 ? d.ToString("0.00000E+00", CultureInfo.InvariantCulture) : DoubleToString(0)).PadLeft(10);
        }
    }
}
