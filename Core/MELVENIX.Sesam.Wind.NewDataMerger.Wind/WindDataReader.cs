/*
 * Reads wind load text files and turns data lines into BNLoad cards. Blank lines, lines starting
 * with '#' and lines without digits are skipped. It estimates simulation length and time step from
 * the first, second and last data lines. It groups cards by node id, sorts each node's cards by
 * time and records duplicate times as validation errors. It then resamples each node onto a
 * uniform grid starting at 0 by linear interpolation. ReadAndGroupCardsByNodeId returns the
 * dictionary shape that InterpolateCards takes, and all time comparisons share Tolerance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Helpers.Math;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.NewDataMerger.Cards;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Wind
{
    public static class WindDataReader
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        /// <summary>
        /// Absolute slack for comparing times: used to detect duplicate times, to match grid times
        /// to card times, and in the resampling loop bounds.
        /// </summary>
        private const double Tolerance = 0.00001;

        /// <summary>
        /// The first number on a line is its time. For example, if the first data line starts at
        /// 0.0, the second at 0.05 and the last at 600.0, the result is (600, 0.05). Both
        /// subtractions go through Basics.DoubleSubtractWithGivenPrecision using resultPrecision.
        /// </summary>
        public static (double simulationLength, double timeIncrement) GetSimulationLengthAndIncrement(string windDataFile, int resultPrecision)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("ReadFirstAndLastTwoLines(windDataFile: " + windDataFile + ")");
            }

            try
            {
                if (!File.Exists(windDataFile))
                {
                    throw new WindDataException("Could not find the file " + windDataFile);
                }

                string line1 = string.Empty;
                StreamReader reader = null;
                try
                {
                    // The file is opened separately for each scan, so the second-line search
                    // restarts from the beginning; each open allows 20 retries.
                    reader = FileUtils.StreamWithRetry<StreamReader>(windDataFile, 20);
                    if (reader != null)
                        line1 = GetFirstLineThatContainsData(reader).lineContainingData;
                }
                catch (Exception e)
                {
                    Log.Error("Error in GetSimulationLengthAndIncrement: ", e);
                    throw;
                }
                finally
                {
                    reader?.Close();
                }

                string line2 = string.Empty;
                reader = null;
                try
                {
                    reader = FileUtils.StreamWithRetry<StreamReader>(windDataFile, 20);
                    if (reader != null)
                        line2 = GetSecondLineThatContainsData(reader).lineContainingData;
                }
                catch (Exception e)
                {
                    Log.Error("Error in GetSimulationLengthAndIncrement: ", e);
                    throw;
                }
                finally
                {
                    reader?.Close();
                }

                // GetLastLine opens the file itself, so no reader from above is needed.
                var lastLine = GetLastLine(windDataFile).lastLine;

                var numberFromFirstLine = SeriesReader.NumbersInLine(line1).First();
                var numberFromSecondLine = SeriesReader.NumbersInLine(line2).First();
                var lastNumber = SeriesReader.NumbersInLine(lastLine).First();

                var increment = Basics.DoubleSubtractWithGivenPrecision(numberFromSecondLine, numberFromFirstLine, resultPrecision);
                var timeTotal = Basics.DoubleSubtractWithGivenPrecision(lastNumber, numberFromFirstLine, resultPrecision);
                return (timeTotal, increment);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns exactly two loads: the first data line and the file's last line. Both get type 1
        /// and node id -1 unless an eight-column line supplies the id. The last line's reported
        /// line number is always -1.
        /// </summary>
        public static List<BNLoad> ReadFirstAndLastTwoLines(string windDataFile, bool nodeIdsInFile = false, bool checkNumberOfColumns = true)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("ReadFirstAndLastTwoLines(windDataFile: " + windDataFile + ")");
            }

            var lines = new List<BNLoad>();
            try
            {
                if (!File.Exists(windDataFile))
                {
                    throw new WindDataException("Could not find the file " + windDataFile);
                }
                using (var reader = new StreamReader(windDataFile))
                {
                    var (line, lineNumber) = GetFirstLineThatContainsData(reader);
                    lines.Add(GetBnLoad(1, line, -1, nodeIdsInFile, windDataFile, lineNumber, checkNumberOfColumns));
                    var (lastLine, lastLineNumber) = GetLastLine(windDataFile);
                    lines.Add(GetBnLoad(1, lastLine, -1, nodeIdsInFile, windDataFile, lastLineNumber, checkNumberOfColumns));
                }
            }
            catch (Exception e)
            {
                Log.Error("ReadFirstAndLastTwoLines Exception: ", e);
                throw;
            }
            return lines;
        }

        /// <summary>
        /// Finds the last line by reading backwards from the end of the file one byte at a time. An
        /// empty file returns (null, 0).
        /// </summary>
        public static (string lastLine, int lineNumber) GetLastLine(string path)
        {
            using var sr = File.OpenRead(path);
            if (sr.Length == 0)
            {
                return (null, 0);
            }

            // The scan starts at the second-to-last byte. prevByte and prevPrevByte both start as
            // the last byte, so the file's final newline is never tested as a boundary itself.
            sr.Position = sr.Length - 1;
            var readByte = sr.ReadByte();
            // ReadByte advances the position by one; stepping back keeps the cursor on the byte
            // just read.
            sr.Position--;
            var prevPrevByte = readByte;
            var prevByte = readByte;
            while (sr.Position > 0)
            {
                sr.Position--;
                readByte = sr.ReadByte();
                if (readByte < 0)
                {
                    throw new IOException("Error reading from file at " + path);
                }

                // A line boundary is a '\n' (the last char of Environment.NewLine on both Windows
                // and Unix) whose next byte is not '#' or a tab and whose byte two places later is
                // not '\n'. Newlines that start comment lines or CRLF blank lines are therefore
                // passed over.
                bool lineEnd(int readByte, int prevByte, int prevByte2)
                {
                    return readByte == Environment.NewLine.Last() && prevByte != '#' && prevByte != '\t' &&
                           prevByte2 != Environment.NewLine.Last();
                }

                if (lineEnd(readByte, prevByte, prevPrevByte))
                {
                    break;
                }
                prevPrevByte = prevByte;
                prevByte = readByte;
                sr.Position--;
            }

            // After a break the position sits just past the boundary newline. If no boundary is
            // found, the position is 0 and the whole file is read, so a one-line file yields that
            // line. For example, "x\r\ndata\r\n" gives "data".
            var bytes = new BinaryReader(sr).ReadBytes((int)(sr.Length - sr.Position));
            var line = Encoding.UTF8.GetString(bytes);
            // The text is cut at its first newline; an index of 0 (text starting with a newline)
            // leaves it uncut.
            var indexOfLineEnd = line.IndexOf(Environment.NewLine, StringComparison.InvariantCulture);
            if (indexOfLineEnd > 0)
            {
                line = line.Substring(0, indexOfLineEnd);
            }

            return (line, -1);
        }

        /// <summary>
        /// Reads until a valid line or the end of the stream, and returns that line with the
        /// 1-based count of lines read. If no line is valid, the last line read is returned, which
        /// is null for an empty stream. Any exception is logged and rethrown as an
        /// ApplicationException carrying Log.Debug's text.
        /// </summary>
        public static (string lineContainingData, int lineNumber) GetFirstLineThatContainsData(StreamReader reader)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("GetFirstLineThatContainsData");
            }

            try
            {
                int lineNumber = 0;
                string lineContainingData;
                do
                {
                    lineContainingData = reader.ReadLine();
                    lineNumber++;
                } while (!IsValidLine(lineContainingData) && !reader.EndOfStream);

                return (lineContainingData, lineNumber);
            }
            catch (Exception e)
            {
                var errorMessage = Log.Debug(e);
                Log.Error("GetFirstLineThatContainsData Exception: " + errorMessage + ".");
                throw new ApplicationException(errorMessage);
            }
        }

        /// <summary>
        /// The first phase reads into line until it holds a valid line; the second phase reads into
        /// lineContainingData until that is valid. For example, "#h", "0.0 1", "0.1 2" returns
        /// ("0.1 2", 3), and the count includes every line read.
        /// </summary>
        public static (string lineContainingData, int lineNumber) GetSecondLineThatContainsData(StreamReader reader)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("GetSecondLineThatContainsData");
            }

            try
            {
                int lineNumber = 0;
                var line = string.Empty;
                var lineContainingData = string.Empty;
                do
                {
                    if (string.IsNullOrEmpty(line) || !IsValidLine(line))
                    {
                        line = reader.ReadLine();
                    }
                    else
                    {
                        lineContainingData = reader.ReadLine();
                    }

                    lineNumber++;
                } while (!IsValidLine(lineContainingData) && !reader.EndOfStream);

                return (lineContainingData, lineNumber);
            }
            catch (Exception e)
            {
                var errorMessage = Log.Debug(e);
                Log.Error("GetSecondLineThatContainsData Exception: " + errorMessage + ".");
                throw new ApplicationException(errorMessage);
            }
        }

        /// <summary>
        /// For example, "# 1.0" is rejected despite its digits, and a header such as "time value"
        /// is rejected for having none.
        /// </summary>
        private static bool IsValidLine(string line)
        {
            return !(string.IsNullOrEmpty(line) || line.StartsWith("#")) && line.Any(char.IsDigit);
        }

        /// <summary>
        /// The expected sample count is round(stopTime/increment) + 1; for example, stopTime 10 and
        /// increment 0.1 give 101. Any node producing more samples is trimmed to that count,
        /// extended while the sample at the cut still lies before stopTime.
        /// </summary>
        public static List<BNLoad> InterpolateCards(int loadType, Dictionary<int, List<BNLoad>> cardsPerNodeId, double increment, double stopTime)
        {
            var loads = new List<BNLoad>();
            var approximatedCountTimes = Convert.ToInt32(Math.Round(stopTime / increment, MidpointRounding.AwayFromZero)) + 1;
            foreach (var nodeId in cardsPerNodeId.Keys)
            {
                var interpolatedLoadsForNode =
                    InterpolateCards(nodeId, loadType, cardsPerNodeId[nodeId], increment, stopTime);
                // approximatedCountTimes is declared outside the loop, so any growth made for one
                // node carries over to later nodes.
                if (interpolatedLoadsForNode.Count > approximatedCountTimes) //we have more load then the approximate of all loads we should have
                {
                    while (interpolatedLoadsForNode[approximatedCountTimes - 1].Time < stopTime &&
                           approximatedCountTimes < interpolatedLoadsForNode.Count)
                    {
                        approximatedCountTimes++;
                    }
                    interpolatedLoadsForNode = interpolatedLoadsForNode.Take(approximatedCountTimes).ToList();
                }
                loads.AddRange(interpolatedLoadsForNode);
            }
            return loads;
        }

        /// <summary>
        /// Expects the cards in ascending time order, as SortAndCheckCardsForDuplicates returns
        /// them. The grid time advances by repeated addition of increment, which is why the
        /// comparisons use Tolerance.
        /// </summary>
        private static List<BNLoad> InterpolateCards(int nodeId, int loadType, List<BNLoad> cardsForNodeId, double increment, double stopTime)
        {
            if (cardsForNodeId == null)
            {
                return new List<BNLoad>();
            }
            var ret = new List<BNLoad>();
            var time = 0.0;
            var i = 0;
            BNLoad bnLoad = null;
            // Each outer pass takes the next card as the upper bracket, and the inner loop fills
            // every grid time lying between the previous card and that one.
            while (time <= stopTime + Tolerance && i < cardsForNodeId.Count)
            {
                if (bnLoad == null)
                {
                    //initiate record to be full of 0s, to be interpolated between. Copy nodeId, loadType and TimeRecord.Id
                    bnLoad = new BNLoad(cardsForNodeId[0].NodeNumber, cardsForNodeId[0].LoadType, cardsForNodeId[0].TimeRecord) { Time = 0.0, TimeRecord = new TimeRecord(0, new Record(new List<double> { 0, 0, 0, 0, 0, 0 })) };
                }
                var previousBnLoad = bnLoad;
                bnLoad = cardsForNodeId[i++];
                if (ret.Count == 0)
                {
                    // The first card's values are placed at time 0 even if the card's own time is
                    // later, and the grid clock moves to the first increment.
                    ret.Add(new BNLoad(nodeId, loadType, new TimeRecord(0, bnLoad.TimeRecord.Record))); //In some cases there is no time record at time 0
                    time += increment;
                    previousBnLoad = bnLoad;
                }
                // For example, with cards at 0.0 and 0.2 and increment 0.1, time 0.1 is
                // interpolated halfway. Time 0.2 takes the second card's record, and 0.3 waits for
                // the next card. This inner loop does not check stopTime, which is why the public
                // overload trims.
                while (previousBnLoad.TimeRecord.Time - Tolerance <= time && time <= bnLoad.TimeRecord.Time + Tolerance)
                {
                    ret.Add(new BNLoad(nodeId, loadType, InterpolateLoads(previousBnLoad, bnLoad, time)));
                    time += increment;
                }
            }


            //force the last to be on stop time if it is not exactly
            if (ret.Last().Time.NearlyEqual(stopTime, Tolerance))
            {
                // Snaps an accumulated time such as 9.9999999 to exactly stopTime; a last time
                // further from stopTime is left as it is.
                ret.Last().Time = stopTime;
            }

            return ret;
        }

        /// <summary>
        /// A missing file or empty path is recorded as a FileNotFound validation error and returns
        /// an empty dictionary rather than throwing; other exceptions are logged and rethrown.
        /// </summary>
        public static Dictionary<int, List<BNLoad>> ReadAndGroupCardsByNodeId(int nodeId, int type, string windDataFile, bool nodeIdsInFile, bool sortAndCheckForDuplicates, List<Validation.LoadsValidationError> errorList)
        {
            try
            {
                if (string.IsNullOrEmpty(windDataFile) || !File.Exists(windDataFile))
                {
                    errorList.Add(new Validation.LoadsValidationError(Validation.LoadsValidationErrorType.FileNotFound, windDataFile, 0, nodeIdsInFile, nodeId));
                    return new Dictionary<int, List<BNLoad>>();
                }

                var dictionary = ReadAndGroupCardsByNodeId(nodeId, type, windDataFile, nodeIdsInFile);
                if (sortAndCheckForDuplicates)
                {
                    dictionary = SortAndCheckCardsForDuplicates(windDataFile, nodeIdsInFile, errorList, dictionary);
                }
                return dictionary;
            }
            catch (Exception e)
            {
                Log.Error("ReadAndGroupCardsByNodeId Exception: ", e);
                throw;
            }
        }

        /// <summary>
        /// Groups cards by their node number, keeping each node's cards in file order. The node
        /// number is the file's first column in eight-column lines, otherwise the nodeId argument.
        /// </summary>
        public static Dictionary<int, List<BNLoad>> ReadAndGroupCardsByNodeId(int nodeId, int type,  string windDataFile, bool nodeIdsInFile)
        {
            var lineNumber = 0;
            var dictionary = new Dictionary<int, List<BNLoad>>();
            try
            {
                using (var reader = new StreamReader(windDataFile))
                {
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine();
                        // Counted before the validity check, so lineNumber matches the physical
                        // line number in column-count errors.
                        lineNumber++;
                        if (!IsValidLine(line))
                        {
                            continue;
                        }
                        var bnLoad = GetBnLoad(type, line, nodeId, nodeIdsInFile, windDataFile, lineNumber);
                        if (!dictionary.ContainsKey(bnLoad.NodeNumber))
                        {
                            dictionary.Add(bnLoad.NodeNumber, new List<BNLoad>());
                        }
                        dictionary[bnLoad.NodeNumber].Add(bnLoad);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("ReadAndGroupCardsByNodeId Exception: ", e);
                throw;
            }

            return dictionary;
        }

        /// <summary>
        /// Sort the cards by time and check for duplicate cards (time, nodeId), creating a validation error for each duplicate.
        /// </summary>
        public static Dictionary<int, List<BNLoad>> SortAndCheckCardsForDuplicates(string seismicDataFile, bool nodeIsInFile, List<Validation.LoadsValidationError> errorList, Dictionary<int, List<BNLoad>> bnLoadCardsDict)
        {
            // Duplicates are reported but stay in the returned list. Each reported duplicate time
            // adds one DuplicateTimeSteps error with line number 0. A null dictionary returns an
            // empty one.
            var ret = new Dictionary<int, List<BNLoad>>();
            try
            {
                if (bnLoadCardsDict == null)
                {
                    return ret;
                }
                // Check for duplicates cards in seismic cards
                foreach (var nodeId in bnLoadCardsDict.Keys)
                {
                    var previousTime = (double)0;
                    var isFirstTime = true;
                    // LINQ OrderBy is stable, so cards with equal times keep their file order.
                    var sorted = bnLoadCardsDict[nodeId].OrderBy(c => c.TimeRecord.Time).ToList();
                    foreach (var card in sorted)
                    {
                        // previousTime is not updated on a duplicate, so later cards are compared
                        // with the last non-duplicate time.
                        if (!isFirstTime && card.TimeRecord.Time.NearlyEqual(previousTime, Tolerance))
                        {
                            //same nodeId and Time is duplicated
                            //add LoadsValidationErrorType.DuplicateTimeSteps to ErrorList
                            errorList.Add(new Validation.LoadsValidationError(Validation.LoadsValidationErrorType.DuplicateTimeSteps, seismicDataFile, 0, nodeIsInFile, nodeId));
                            continue;
                        }

                        isFirstTime = false;
                        previousTime = card.TimeRecord.Time;
                    }
                    ret[nodeId] = sorted;
                }
            }
            catch (Exception e)
            {
                Log.Error("SortAndCheckCardsForDuplicates Exception: ", e);
                throw;
            }
            return ret;
        }
        
        /// <summary>
        /// Linear interpolation per component: prev + (next − prev)·(time − prevT)/(nextT − prevT).
        /// For example, values 10 at t=0 and 20 at t=0.2 give 15 at t=0.1.
        /// </summary>
        public static TimeRecord InterpolateLoads(BNLoad previousBnLoad, BNLoad nextBnLoad, double time)
        {
            try
            {
                // When the time matches a card within Tolerance, that card's own TimeRecord is
                // returned rather than a computed one.
                if (nextBnLoad.TimeRecord.Time.NearlyEqual(time, Tolerance))
                {
                    return nextBnLoad.TimeRecord;
                }
                if (previousBnLoad.TimeRecord.Time.NearlyEqual(time, Tolerance))
                {
                    return previousBnLoad.TimeRecord;
                }

                var values = new List<double>();
                // The component count comes from the previous record, and the next record is
                // indexed with the same positions.
                for (var i = 0; i < previousBnLoad.TimeRecord.Record.Count; i++)
                {
                    var totalTimeDifference = nextBnLoad.TimeRecord.Time - previousBnLoad.TimeRecord.Time;
                    var timeDifferenceToCut = time - previousBnLoad.TimeRecord.Time;
                    var totalValueDifference = nextBnLoad.TimeRecord.Record[i] - previousBnLoad.TimeRecord.Record[i];
                    values.Add(previousBnLoad.TimeRecord.Record[i] + (totalValueDifference * (timeDifferenceToCut / totalTimeDifference)));
                }

                return new TimeRecord(time, new Record(values));
            }
            catch (Exception e)
            {
                var errorMessage = Log.Debug(e);
                Log.Error("InterpolateLoads Exception: " + errorMessage + ".");
                throw new ApplicationException(errorMessage);
            }
        }

        /// <summary>
        /// With column checking, a line must hold seven numbers, or eight when node ids are in the
        /// file; otherwise a WindDataException is thrown that names the file and line.
        /// </summary>
        private static BNLoad GetBnLoad(int type, string line, int nodeId, bool nodeIsInFile, string fileName, int lineNumber, bool checkNumberOfColumns = true)
        {
            var list = SeriesReader.NumbersInLine(line);
            if (checkNumberOfColumns)
            {

                int expectedNumbers = nodeIsInFile ? 8 : 7;

                if (list.Count != expectedNumbers)
                {
                    throw new WindDataException(Helpers.GetErrorMessage(list.Count, expectedNumbers, fileName, nodeIsInFile, lineNumber, false));
                }
                // Only inside the column check is a leading node id taken and removed. With
                // checking off, list[0] is used as the time whatever the column count.
                if (list.Count == 8)
                {
                    nodeId = list[0].ToInt();
                    list.RemoveAt(0);
                }
            }
            // The first remaining number is the time, and all the numbers after it form the
            // Record.
            return new BNLoad(nodeId, type, new TimeRecord(list[0], new Record(list.Skip(1))));
        }
    }
}
