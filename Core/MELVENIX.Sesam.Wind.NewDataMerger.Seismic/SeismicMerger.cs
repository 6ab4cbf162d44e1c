/*
 * Merges seismic loads into a SESAM L-file. Execute validates the configuration, gets converted
 * acceleration and displacement cards, and edits a .tmp copy of the L-file, so the original is
 * replaced only after every step succeeds. On that copy it first strips the BNDISPL blocks of the
 * target nodes; UpdateLFile then validates and interpolates the cards, expands them to each target
 * node when the data has no node numbers, and appends them before a final IEND card. When the
 * L-file has no interface loads, EnsureMergedLFileExists first runs a WindMerger on an all-zero
 * wind file and repoints Configuration.LFileToUpdate at its output.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.Wind.Helpers;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Helpers.FEMFile;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.NewDataMerger.Validation;
using MELVENIX.Sesam.Wind.NewDataMerger.Wind;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Seismic
{
    /// <summary>
    /// Configuration is shared state: EnsureMergedLFileExists may overwrite LFileToUpdate, and the
    /// later steps of Execute work on the new value.
    /// </summary>
    public sealed class SeismicMerger : SeismicOperatorBase
    {
        /// <summary>
        /// Returned as the message part of Execute's tuple on success, including the early return
        /// when there are no target nodes.
        /// </summary>
        public const string OkMessage = "OK";
        /// <summary>
        /// Used both when CreateMinimalWindFile writes the zero-load wind file and when
        /// EnsureMergedLFileExists deletes it, so the two paths match.
        /// </summary>
        internal const string MinimalTempWindFile = "MinimalTemporaryWindFile.tmp";
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

        public SeismicMerger(SeismicDataConfiguration configuration) : base(configuration) { }

        public override (bool, string) Execute()
        {
            try
            {
                Log.Info($"Starting: seismic loads merging. InternalNode#: {Configuration.WindMergeInternalNumberOfNodeWhereWindForcesShallBeApplied}");

                NodeConverter.CheckInternalNodeNumber(Configuration.WindMergeInternalNumberOfNodeWhereWindForcesShallBeApplied);

                // A null or empty node list is not an error: nothing is changed, and success is
                // reported before the L-file or the data files are checked.
                if (Configuration.InternalNodeNumbersToApplySeismicLoadsTo == null || !Configuration.InternalNodeNumbersToApplySeismicLoadsTo.Any())
                {
                    Log.Info("There are no relevant support points to apply seismic data to.");
                    return (true, OkMessage);
                }

                // This check applies to the configured path, before EnsureMergedLFileExists may
                // replace it with a newly generated file.
                if (string.IsNullOrEmpty(Configuration.LFileToUpdate) || !System.IO.File.Exists(Configuration.LFileToUpdate))
                {
                    Log.Error("The L-file  does not exist.");
                    throw new ArgumentException("The L-file  does not exist.");
                }

                // One of the two data files is enough; the missing kind is skipped in
                // GetValidatedAndInterpolatedLoads.
                if (string.IsNullOrEmpty(Configuration.SeismicAccelerationDataFile) && string.IsNullOrEmpty(Configuration.SeismicDisplacementDataFile))
                {
                    Log.Error("No Seismic data files provided.");
                    throw new ArgumentException("No Seismic data files provided.");
                }
                (Dictionary<int, List<BNDispl>> accelerationCards, Dictionary<int, List<BNDispl>> displacementCards) = GetConvertedSeismicCards();
                // Must run before the temp path is built, because it can change
                // Configuration.LFileToUpdate.
                EnsureMergedLFileExists();

                // A stale copy from an earlier run is removed first, since File.Copy without
                // overwrite throws when the target exists.
                string tempWindFile = Configuration.LFileToUpdate + ".tmp";
                FileUtils.DeleteFileIfExists(tempWindFile);

                // create a copy; that will also create a back up before modifications
                System.IO.File.Copy(Configuration.LFileToUpdate, tempWindFile);

                // remove previous seismic loads
                if (!RemoveBNDisplNodesFromFile(Configuration.InternalNodeNumbersToApplySeismicLoadsTo, tempWindFile))
                {
                    // The L-file itself has not been touched yet, so failing here leaves it as it
                    // was; the exception becomes Execute's (false, message) result.
                    throw new ApplicationException("Removing previous seismic loads from the L-file failed.");
                }

                DateTime startTime = DateTime.Now;
                // UpdateLFile either returns true or throws, so the swap below runs only after the
                // cards were written; on a throw the .tmp copy remains and the L-file is
                // unchanged.
                if (UpdateLFile(tempWindFile, accelerationCards, displacementCards))
                {
                    FileUtils.DeleteFileIfExists(Configuration.LFileToUpdate);
                    System.IO.File.Copy(tempWindFile, Configuration.LFileToUpdate);
                    FileUtils.DeleteFileIfExists(tempWindFile);
                }
                var duration = DateTime.Now - startTime;
                Log.Info($"---------------------->   Merging time: {duration}");
                return (true, OkMessage);
            }
            catch (Exception e)
            {
                // Log.Debug turns the exception into a message that is then logged as an error;
                // the caller only receives e.Message.
                string message = Log.Debug(e);
                Log.Error(message);
                return (false, e.Message);
            }
        }

        private void EnsureMergedLFileExists()
        {
            //Do not create temporary wind.f-file if there are wind loads in the LFileToUpdate.
            //Or, if we are doing a $SUPERCONVERSION: Then the LFileToUpdate is also the source wind file, with loads only at interface NODEs.
            if (HasInterfaceLoads(Configuration.LFileToUpdate) || Configuration.IsSuperelementConversion) { return; }

            // Only reached when a merged file must be generated, so a missing working directory
            // matters only in that case.
            if (string.IsNullOrEmpty(Configuration.LoadCaseWorkingDirectory))
            {
                Log.Error("No working directory specified.");
                throw new ArgumentException("No working directory specified.");
            }

            //Ensure that the interface forces are loaded into a SESAM M-file
            //We do this in order to get a predictable LF-file name. Precondition: There are no (other) wind loads in $WINDFILE (only the interface loads).
            string minimalWindFile = CreateMinimalWindFile(Configuration.LoadCaseWorkingDirectory, Configuration.SimulationLength);
            // The derived prefix is handed to WindMerger, which produces the output name fName
            // used below.
            WindMerger.GetPrefixes(Configuration.WindMergeFilePrefix, Configuration.StructureFilePath, Configuration.WindMergeFemFileNumber, out string seismicFilePrefix);
            // The wind merge is fed the file from CreateMinimalWindFile, whose values are all
            // zero, with zero wind direction and no marine growth data.
            var (hasSucceeded, fName, message) =
                new WindMerger(new WindOperatorConfiguration
                {
                    Prefix = seismicFilePrefix,
                    WorkingDirectory = Configuration.LoadCaseWorkingDirectory,
                    ExternalNodeId = NodeConverter.ConvertToExternalNodeNumber(Configuration.WindMergeInternalNumberOfNodeWhereWindForcesShallBeApplied),
                    IsDisplacementControlled = false,
                    WindDataFile = minimalWindFile,
                    MarineGrowthDataFile = null,
                    Increment = Configuration.Increment,
                    WindDirection = 0,
                    SimulationLength = 0,
                    StructureFilePath = Configuration.StructureFilePath,
                    CheckBnbcdForInterfacePoints = false,
                    LcNodeIdsInWindFile = Configuration.NodeIdsInWindFile
                }).Execute();

            if (!hasSucceeded)
            {
                throw new ApplicationException(message);
            }

            // From here on Execute copies and edits this generated file instead of the configured
            // one.
            Configuration.LFileToUpdate = System.IO.Path.Combine(Configuration.LoadCaseWorkingDirectory!, fName);

            // Delete temporary wind file
            string mosTmpFilePath = System.IO.Path.Combine(Configuration.LoadCaseWorkingDirectory!, MinimalTempWindFile);

            // The minimal wind file is only WindMerger's input and is removed after a successful
            // merge; if the merge fails, the exception above leaves it in place.
            if (System.IO.File.Exists(mosTmpFilePath))
            {
                System.IO.File.Delete(mosTmpFilePath);
            }
        }

        /// <summary>
        /// Rewrites sourceFile without the BNDISPL blocks of the given nodes, going through
        /// sourceFile + ".tmp" (a ".tmp.tmp" file when called from Execute) and copying the result
        /// back. Any error is logged and gives false instead of an exception, so Execute decides
        /// how to react.
        /// </summary>
        public static bool RemoveBNDisplNodesFromFile(List<int> nodeNumbers, string sourceFile)
        {
            StreamWriter? streamWriter = null;
            StreamReader? streamReader = null;
            try
            {
                string tempFile = sourceFile + ".tmp";
                FileUtils.DeleteFileIfExists(tempFile);
                streamReader = FileUtils.StreamWithRetry<StreamReader>(sourceFile, 5);
                streamWriter = FileUtils.StreamWriterWithRetry(tempFile, false);
                string? line;
                // Holds the latest IEND line; IEND lines are not copied where found but written
                // once at the end, so only the last one survives as the final card.
                string? endOfData = null;

                //Read and write all lines from file until detecting BNDISPL data.
                while ((line = streamReader.ReadLine()) != null)
                {
                    if (line.StartsWith("IEND"))
                    {
                        endOfData = line;
                        continue;
                    }

                    //If other node than applied on is BNDISPL, then copy lines.
                    while (line != null && line.StartsWith("BNDISPL"))
                    {
                        // A block is its BNDISPL header plus each following line that starts with
                        // a space; reading stops at the first line that does not, and that line is
                        // handled after the block.
                        List<string> bnDisplLines = new() { line };
                        while ((line = streamReader.ReadLine()) != null && line.StartsWith(" "))
                        {
                            bnDisplLines.Add(line);
                        }
                        // The node number is the first number on the block's second line; a block
                        // without a continuation line makes this index fail, which ends in the
                        // catch and a false result.
                        IList<double> values = SeriesReader.NumbersInLine(bnDisplLines[1].Split(Constants.SeismicAccelerationDataFileSeparator, StringSplitOptions.RemoveEmptyEntries));
                        int nodeNumber = values[0].ToInt();
                        // Blocks of listed nodes are dropped and all others are written back
                        // unchanged; e.g. with nodeNumbers [12], a block whose second line starts
                        // with 12 is removed and one starting with 7 is kept.
                        if (nodeNumbers.All(n => nodeNumber != n))
                        {
                            foreach (string lineToCopy in bnDisplLines)
                            {
                                streamWriter.WriteLine(lineToCopy);
                            }
                        }

                        // The line that ended the block is another BNDISPL (handled next by the
                        // inner loop), an IEND (recorded here), or ordinary text written by the
                        // check below.
                        if (line != null && line.StartsWith("IEND"))
                        {
                            endOfData = line;
                        }
                    }

                    // Skips the null at end of input and the lines already handled as BNDISPL or
                    // IEND.
                    if (line != null && !line.StartsWith("BNDISPL") && !line.StartsWith("IEND"))
                    {
                        streamWriter.WriteLine(line);
                    }
                }
                // Correct IEND-card always at end of FEM-file.
                streamWriter.WriteLine(endOfData);

                streamWriter.Flush();
                streamWriter.Close();
                streamReader.Close();

                // The source is overwritten only after the whole temp file has been written and
                // closed.
                System.IO.File.Copy(tempFile, sourceFile, true);
                System.IO.File.Delete(tempFile);

                return true;
            }
            catch (Exception e)
            {
                Log.Error("Exception in:RemoveBNDisplNodesFromFile => ", e);
                return false;
            }
            finally
            {
                // Closing again after the explicit Close calls does no harm; this covers the paths
                // where an exception skipped them.
                streamWriter?.Close();
                streamReader?.Close();
            }
        }

        /// <summary>
        /// Decides by name alone: a path containing "_new_l" in any letter case, e.g.
        /// "case_NEW_L.FEM", counts as already holding interface loads; a null or empty path gives
        /// false.
        /// </summary>
        private static bool HasInterfaceLoads(string? lfile)
        {
            return !string.IsNullOrEmpty(lfile) && lfile.ToLower().Contains("_new_l");
        }

        /// <summary>
        /// Writes two lines of seven values to workingDirectory: the first is time zero with six
        /// zeros, the second is stopTime with six zeros, so the loads are zero over the whole
        /// interval. An existing file of that name is deleted first; write errors are logged and
        /// rethrown.
        /// </summary>
        internal static string CreateMinimalWindFile(string workingDirectory, double stopTime)
        {
            string fileName = System.IO.Path.Combine(workingDirectory, MinimalTempWindFile);
            string timeZeroString = Helpers.DoubleToString(0, 1e-13);
            string startLine = $"{timeZeroString} {timeZeroString} {timeZeroString} {timeZeroString} {timeZeroString} {timeZeroString} {timeZeroString}";
            string stopLine = $"{Helpers.DoubleToString(stopTime, 1e-13)} {timeZeroString} {timeZeroString} {timeZeroString} {timeZeroString} {timeZeroString} {timeZeroString}";

            if (System.IO.File.Exists(fileName)) { System.IO.File.Delete(fileName); }

            StreamWriter? streamWriter = null;
            try
            {
                streamWriter = FileUtils.StreamWriterWithRetry(fileName, false);
                streamWriter.WriteLine(startLine);
                streamWriter.WriteLine(stopLine);
                streamWriter.Flush();
                return fileName;
            }
            catch (Exception e)
            {
                SeismicMerger.Log.Error("CreateMinimalWindFile Exception: ", e);
                throw;
            }
            finally
            {
                streamWriter?.Close();
            }
        }

        /// <summary>
        /// Cards are built and validated first, so bad data throws before the file is touched. The
        /// last IEND is then removed, the cards appended, and IEND written again so it stays the
        /// final card. Returns true or rethrows, never false.
        /// </summary>
        public bool UpdateLFile(string pathToLFile, Dictionary<int, List<BNDispl>> seismicAccelerationCards, Dictionary<int, List<BNDispl>> seismicDisplacementCards)
        {
            try
            {
                List<BNDispl> cardsToAdd = CheckAndInterpolateCards(seismicAccelerationCards, seismicDisplacementCards);
                FileModification.RemoveLastIendFromFemFile(pathToLFile);
                AppendBnDisplCardsToFile(pathToLFile, cardsToAdd);
                FileModification.AppendIendCardToEndOfFile(pathToLFile);
            }
            catch (Exception e)
            {
                Log.Error("Exception in:UpdateLFile => ", e);
                throw;
            }

            return true;
        }

        /// <summary>
        /// Acceleration cards come before displacement cards in the result. Errors from both sets
        /// are collected first and handed together to ThrowExceptionIfErrors before the cards are
        /// expanded to the target nodes.
        /// </summary>
        public List<BNDispl> CheckAndInterpolateCards(Dictionary<int, List<BNDispl>> seismicAccelerationCards, Dictionary<int, List<BNDispl>> seismicDisplacementCards)
        {
            List<LoadsValidationError> accelerationErrors = new();
            List<LoadsValidationError> displacementErrors = new();
            List<BNDispl> cardsToAdd = new();
            cardsToAdd.AddRange(GetValidatedAndInterpolatedLoads(seismicAccelerationCards, false, accelerationErrors));
            cardsToAdd.AddRange(GetValidatedAndInterpolatedLoads(seismicDisplacementCards, true, displacementErrors));
            ThrowExceptionIfErrors(accelerationErrors, displacementErrors);
            return GetCardsForAllNodeNumbers(Configuration.InternalNodeNumbersToApplySeismicLoadsTo!, cardsToAdd, Configuration.HasNodeNumberOrZLevelInFile);
        }

        /// <summary>
        /// Returns an empty list when the matching data file path is empty, so a run with one data
        /// file contributes only that file's cards. Validation and the interpolator append to the
        /// same errors list.
        /// </summary>
        private List<BNDispl> GetValidatedAndInterpolatedLoads(Dictionary<int, List<BNDispl>> seismicCards, bool isDisplacementFile, List<LoadsValidationError> errors)
        {
            List<BNDispl> cardsToAdd = new();
            string? sourceDataFile = isDisplacementFile ? Configuration.SeismicDisplacementDataFile : Configuration.SeismicAccelerationDataFile;
            if (!string.IsNullOrEmpty(sourceDataFile))
            {
                errors.AddRange(LoadsValidation.CheckFirstAndLastTimeValues(seismicCards,
                    Configuration.HasNodeNumberOrZLevelInFile,
                    Configuration.InternalNodeNumbersToApplySeismicLoadsTo!,
                    sourceDataFile,
                    Configuration.Increment,
                    Configuration.SimulationLength));
                CardInterpolator interpolator = new()
                {
                    Cards = seismicCards,
                    DataFile = sourceDataFile,
                    SimulationStep = Configuration.Increment,
                    SimulationEnd = Configuration.SimulationLength,
                    UsePrescribedSeismicDisplacements = isDisplacementFile,
                    NodeIdsInFile = Configuration.HasNodeNumberOrZLevelInFile,
                    Errors = errors
                };
                cardsToAdd.AddRange(interpolator.Interpolate());
            }

            return cardsToAdd;
        }

        /// <summary>
        /// When the data names its nodes, the input list itself is returned. Otherwise each card is
        /// copied once per node with NodeNumber set; e.g. 2 cards and nodes [5, 9] give 4 cards,
        /// node 5's two and then node 9's two. An empty node list gives an empty result.
        /// </summary>
        public static List<BNDispl> GetCardsForAllNodeNumbers(List<int> nodeNumbers, List<BNDispl> bnDisplCards, bool nodeIsInFile)
        {
            if (nodeIsInFile) { return bnDisplCards; }
            List<BNDispl> allCardsFromAllNodes = new();
            foreach (int nodeNumber in nodeNumbers)
            {
                IEnumerable<BNDispl> cardsForNode =
                    bnDisplCards.Select(bnDisplCard => new BNDispl(bnDisplCard) { NodeNumber = nodeNumber }); // Copy the acceleration card and assign it to the node
                allCardsFromAllNodes.AddRange(cardsForNode);
            }

            return allCardsFromAllNodes;
        }

        /// <summary>
        /// Unlike GetCardsForAllNodeNumbers, this changes the given cards in place and makes no
        /// copies.
        /// </summary>
        public static void SetNodeNumberOnCards(List<BNDispl> bnDisplCards, int nodeNumber)
        {
            foreach (BNDispl bnDisplCard in bnDisplCards)
            {
                bnDisplCard.NodeNumber = nodeNumber;
            }
        }

        /// <summary>
        /// Errors while writing are logged and rethrown, so a caller sees the failure from this
        /// method.
        /// </summary>
        public static void AppendBnDisplCardsToFile(string fileToAppendTo, List<BNDispl> cards, bool excludeZeroAcceleration = true)
        {
            StreamWriter? streamWriter = null;
            try
            {
                // Opened in append mode, so cards land after the existing content; UpdateLFile
                // removes the last IEND before calling this.
                streamWriter = FileUtils.StreamWriterWithRetry(fileToAppendTo, true);
                WriteSeismicAccelerationsToFile(streamWriter, cards, excludeZeroAcceleration);
                streamWriter.Flush();
            }
            catch (Exception e)
            {
                // The failure is passed on to the caller after logging.
                Log.Error(Log.Debug(e));
                throw;
            }
            finally
            {
                streamWriter?.Close();
            }
        }

        /// <summary>
        /// Writes one text card per BNDISPL, formatting each value with Helpers.DoubleToString.
        /// With the flag set, cards whose time record has no value above the tolerance are skipped;
        /// from UpdateLFile this applies to displacement cards too.
        /// </summary>
        public static void WriteSeismicAccelerationsToFile(StreamWriter streamWriter, List<BNDispl> bnDisplCards, bool excludeZeroAccelerations = true)
        {
            try
            {
                foreach (BNDispl bnDisplCard in bnDisplCards)
                {
                    if (excludeZeroAccelerations && !HasNonZeroAccelerations(bnDisplCard))
                    {
                        continue;
                    }
                    streamWriter.WriteLine(bnDisplCard.ToTextCard(cellValue => Helpers.DoubleToString(cellValue, 1e-13)));
                }
            }
            catch (Exception e)
            {
                Log.Error(Log.Debug(e));
                throw;
            }
        }

        /// <summary>
        /// True when at least one time-record value exceeds
        /// Constants.ToleranceFilterWhenWritingToFile in magnitude; an empty record gives false, so
        /// that card is skipped.
        /// </summary>
        private static bool HasNonZeroAccelerations(BNDispl card)
        {
            return card.TimeRecord.Record.Any(value => Math.Abs(value) > Constants.ToleranceFilterWhenWritingToFile);
        }
    }
}
