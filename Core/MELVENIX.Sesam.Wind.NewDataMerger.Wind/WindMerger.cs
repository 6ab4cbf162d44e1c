/*
 * Merges wave load cards from an input FEM file with wind loads and marine-growth weight loads
 * into a new output FEM file, and rewrites the S-file discretization to the configured time
 * increment. Execute reads the wave discretization, rejects a wave record shorter than the
 * required simulation length, writes the updated discretization, and then takes one of two paths.
 * When the wave increment differs from the configured one, BELOAD1 and BNLOAD cards are streamed
 * through MoveLoads and linearly interpolated onto the finer step before wind and marine-growth
 * cards go to the same writer; otherwise the input file is copied and the extra cards are appended
 * by path. The Interpolate flag and the inherited LastLoadCaseNumber carry state between these
 * steps, and LastLoadCaseNumber offsets the marine-growth load case numbers so they follow the
 * cards already written.
 */
using System.Globalization;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.FEMFile;
using MELVENIX.Sesam.Wind.Helpers.Math;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.NewDataMerger.Cards;
using MELVENIX.Sesam.Wind.NewDataMerger.Validation;
using MELVENIX.Sesam.Wind.ModifyInputFiles;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Wind;

public class WindMerger : WindOperatorBase
{
    /// <summary>
    /// Static logger shared by all instances and by the static helpers below; the declaring type is
    /// found by reflection when the type is initialized.
    /// </summary>
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType!);
    public string InputFileName { get; }
    /// <summary>
    /// Validated to lie under the working directory; AddLoads copies it and WriteInputLoadsToFile
    /// streams it.
    /// </summary>
    protected string InputFilePath { get; }
    public string OutputFileName { get; }
    /// <summary>
    /// Target of every write path: AddLoads deletes and recreates it, and the interpolating path
    /// overwrites it through a non-appending writer.
    /// </summary>
    protected string OutputFilePath { get; }
    /// <summary>
    /// Null when no marine-growth file is configured; WriteMarineGrowthWeightLoadsToFile tests it
    /// before doing anything.
    /// </summary>
    protected string MarineGrowthDataFilePath { get; }
    /// <summary>
    /// Set by Execute before any writing. It chooses between interpolating and copying in
    /// WriteLFileAndUpdateTFile and is passed to MoveLoads for the marine-growth cards, so calling
    /// the write methods directly uses whatever value it last held, false by default.
    /// </summary>
    protected bool Interpolate { get; set; }
    /// <summary>
    /// All paths are computed once from Config.Prefix and the working directory; GetOutputFileName
    /// is virtual, so an override decides OutputFileName.
    /// </summary>
    public WindMerger(WindOperatorConfiguration config) : base(config)
    {
        InputFileName = FileNames.ToFemFileName(Config.Prefix);
        InputFilePath = FileUtils.GetValidatedPathUnderRoot(Config.WorkingDirectory, InputFileName);

        OutputFileName = GetOutputFileName();
        OutputFilePath = FileUtils.GetValidatedPathUnderRoot(Config.WorkingDirectory, OutputFileName);

        MarineGrowthDataFilePath = !string.IsNullOrEmpty(config.MarineGrowthDataFile)
            ? FileUtils.GetValidatedPathUnderRoot(Config.WorkingDirectory, config.MarineGrowthDataFile)
            : null!;
    }

    /// <summary>
    /// Returns (success, output file name, message); on success the middle value is OutputFileName
    /// and the message is "OK". Every exception is caught and logged, so callers see failures only
    /// through the tuple.
    /// </summary>
    public override (bool success, string lcGroups, string errorMessage) Execute()
    {
        Log.Info("Starting: wave loads merging.");

        try
        {
            // The S-file is read before WriteSFile overwrites the same path, so the original wave
            // increment is still available for the interpolation decision and the load case
            // renumbering.
            var waveDiscretization = DiscretizationReader.Read(GetSFilePath());
            Log.Info(FormattableString.Invariant($"WaveDiscretization: {waveDiscretization.Time.Start}, {waveDiscretization.Time.Increment}, {waveDiscretization.Time.End}"));

            // A too-short wave record returns early, before any file is written.
            if (LoadsValidation.SimulationLengthIsShorterThanRequired(waveDiscretization.Time.Start, waveDiscretization.Time.Increment, waveDiscretization.Time.End, Config.SimulationLength, Config.IsFloatingOwt))
            {
                var error = $"The wave file length of {waveDiscretization.Time.End - waveDiscretization.Time.Start}sec is shorter than the required length of {Config.SimulationLength}sec. Rerun the wave simulation or adjust the simulation length!";
                return (false, string.Empty, error);
            }

            // The merged discretization keeps the wave start and end times but uses
            // Config.Increment.
            var discretization = UpdatedDiscretization(waveDiscretization, Config.Increment);
            var sw = System.Diagnostics.Stopwatch.StartNew();

            // Must be set before WriteLFileAndUpdateTFile, which branches on it and passes it on
            // to the marine-growth step.
            Interpolate = IsInterpolationNeeded(waveDiscretization);

            // Overwrites the S-file read above with the merged discretization.
            WriteSFile(discretization);
            WriteLFileAndUpdateTFile(waveDiscretization, discretization, Config.LcNodeIdsInWindFile);

            Log.Info(FormattableString.Invariant($"Merging time: {sw.Elapsed}"));

            return (true, OutputFileName, "OK");
        }
        catch (Exception error)
        {
            // The value Log.Debug returns for the exception is reused as both the logged and the
            // returned error message.
            var errorMessage = Log.Debug(error);
            Log.Error($"Error in WindMerger: {errorMessage}");
            return (false, string.Empty, errorMessage);
        }
    }

    /// <summary>
    /// Virtual so derived types can change the S-file write; it writes to the same path Execute
    /// reads from.
    /// </summary>
    internal virtual void WriteSFile(Discretization discretization)
    {
        DiscretizationWriter.Write(GetSFilePath(), discretization);
    }

    /// <summary>
    /// Dispatches on Interpolate. The nodeIdsInFile argument reaches only the copy path; the
    /// interpolating path reads Config.LcNodeIdsInWindFile itself, which is also what Execute
    /// passes here. Exceptions are logged and rethrown.
    /// </summary>
    internal void WriteLFileAndUpdateTFile(Discretization waveDiscretization, Discretization combinedDiscretization, bool nodeIdsInFile = false)
    {
        try
        {
            if (Interpolate)
            {
                InterpolateLcardAndAddLoads(waveDiscretization, combinedDiscretization, Config.IsDisplacementControlled);
            }
            else
            {
                AddLoads(waveDiscretization, combinedDiscretization, nodeIdsInFile);
            }
        }
        catch (Exception error)
        {
            Log.Error("WriteLFileAndUpdateTFile: ", error);
            throw;
        }
    }

    /// <summary>
    /// Rebuilds the output file through one writer: resampled input loads, then wind loads, then
    /// marine-growth loads, then a closing IEND. The order matters because WriteInputLoadsToFile
    /// stops at the input's IEND without copying it, and the marine-growth offset is taken from the
    /// LastLoadCaseNumber set here.
    /// </summary>
    internal void InterpolateLcardAndAddLoads(Discretization waveDiscretization, Discretization combinedDiscretization, bool writeAsBndispl = false)
    {
        Log.Info(FormattableString.Invariant($"StartingInterpolation S-File Increment={waveDiscretization.Time.Increment} Input-Increment={Config.Increment}"));
        StreamWriter? outputFile = null;
        try
        {
            // false means the output file is overwritten, not appended to.
            outputFile = FileUtils.StreamWriterWithRetry(OutputFilePath, false);
            // Stores the highest input load case number after renumbering to the finer step; the
            // marine-growth step numbers its cards on top of this.
            LastLoadCaseNumber = WriteInputLoadsToFile(outputFile, waveDiscretization, combinedDiscretization);

            if (!string.IsNullOrEmpty(Config.WindDataFile))
            {
                // Wind cards go to the open writer; the path argument is null because
                // WriteWindLoadsToFile uses the path only when no writer is given.
                WriteWindLoadsToFile(Config.ExternalNodeId, Config.WindDataFile, combinedDiscretization.Time.Increment, combinedDiscretization.Time.End, Config.WindDirection, Config.WorkingDirectory, Config.StructureFilePath, Config.LcNodeIdsInWindFile, outputFile, outputFile: null!, checkBnbcdForInterfacePoints: Config.CheckBnbcdForInterfacePoints, writeAsBndispl: writeAsBndispl);
            }

            // A non-null writer makes the marine-growth step use LastLoadCaseNumber as its offset
            // and leave the writer open.
            WriteMarineGrowthWeightLoadsToFile(outputFile, waveDiscretization, combinedDiscretization);

            // Restores the IEND line that MoveLoads consumed without writing.
            outputFile.AppendIendCardToEndOfFile();

            outputFile.Flush();
        }
        catch (Exception error)
        {
            Log.Error("InterpolateLcardAndAddLoads Exception: ", error);
            throw;
        }
        finally
        {
            // Closed in finally so the file handle is released on failure as well.
            outputFile?.Close();
        }
    }

    /// <summary>
    /// Used when no resampling is needed: the input FEM file is copied as is and the extra cards
    /// are appended by path. The trailing IEND is removed first and appended again last, so the
    /// added cards sit before it.
    /// </summary>
    protected void AddLoads(Discretization waveDiscretization, Discretization combinedDiscretization, bool nodeIdsInFile)
    {
        // File.Copy without overwrite throws if the target exists, so the old output is deleted
        // first.
        FileUtils.DeleteFileIfExists(OutputFilePath);
        File.Copy(InputFilePath, OutputFilePath);

        OutputFilePath.RemoveLastIendFromFemFile();

        if (!string.IsNullOrEmpty(Config.WindDataFile))
        {
            // A null discretization falls back to Config.Increment and Config.SimulationLength for
            // the wind card timing.
            WriteWindLoadsToFile(Config.ExternalNodeId, Config.WindDataFile, combinedDiscretization?.Time.Increment ?? Config.Increment, combinedDiscretization?.Time.End ?? Config.SimulationLength, Config.WindDirection, Config.WorkingDirectory, Config.StructureFilePath, nodeIdsInFile, null!, OutputFilePath, checkBnbcdForInterfacePoints: Config.CheckBnbcdForInterfacePoints, writeAsBndispl: Config.IsDisplacementControlled);
        }

        // A null writer makes the marine-growth step open the output file itself in append mode
        // and scan it for the highest existing load case number, which becomes the offset.
        WriteMarineGrowthWeightLoadsToFile(null!, waveDiscretization, combinedDiscretization);

        OutputFilePath.AppendIendCardToEndOfFile();
    }

    /// <summary>
    /// Reads wind loads for the given node and direction, optionally resamples them to increment up
    /// to stopTime, and writes them to streamWriter or, when that is null, appends them to the
    /// outputFile path. When a structure file is given, it is then updated for the wind load node
    /// IDs according to writeAsBndispl and checkBnbcdForInterfacePoints.
    /// </summary>
    public static void WriteWindLoadsToFile(int externalNodeId, string windDataFile, double increment, double stopTime, double windDirection, string workingDirectory, string structureFilePath, bool nodeIdsInFile, StreamWriter streamWriter, string outputFile, bool checkBnbcdForInterfacePoints, bool writeAsBndispl = false, bool interpolate = true, bool excludeZeroDisplacements = true)
    {
        Log.Info(FormattableString.Invariant($"{nameof(WriteWindLoadsToFile)} externalNodeId: {externalNodeId}, windDataFile: {windDataFile}, increment: {increment}, stopTime: {stopTime}, windDirection: {windDirection}, workingDirectory: {workingDirectory}, structureFilePath: {structureFilePath}, nodeIdsInFile: {nodeIdsInFile}, streamWriter: {streamWriter}, outputFile: {outputFile}, checkBnbcdForInterfacePoints: {checkBnbcdForInterfacePoints}, writeAsBndispl: {writeAsBndispl}"));

        var windLoads = WindLoadsReader.LoadWindLoadsFromFile(externalNodeId, windDataFile, increment, stopTime, windDirection, structureFilePath, nodeIdsInFile);

        // Without interpolation all card lists in RotatedWindLoads.Values are concatenated
        // unchanged.
        var resultCards = interpolate ? WindDataReader.InterpolateCards(windLoads.LoadsType, windLoads.RotatedWindLoads, increment, stopTime) : windLoads.RotatedWindLoads.Values.SelectMany(list => list).ToList();

        // The writer takes precedence; outputFile is used only when streamWriter is null.
        if (streamWriter != null)
        {
            WindLoadsWriter.WriteWindLoadsToFile(streamWriter, resultCards, writeAsBndispl, excludeZeroDisplacements);
        }
        else
        {
            WindLoadsWriter.AppendWindLoadsToFile(outputFile, resultCards, writeAsBndispl, excludeZeroDisplacements);
        }

        if (!string.IsNullOrEmpty(structureFilePath))
        {
            ModelFile.AddBnbcdWhenInterfaceDisplacement(writeAsBndispl, structureFilePath, windLoads.NodeIds, checkBnbcdForInterfacePoints: checkBnbcdForInterfacePoints);
        }
    }


    /// <summary>
    /// Does nothing when no marine-growth file is configured. A null discretization contributes an
    /// increment of 0 instead of throwing.
    /// </summary>
    protected void WriteMarineGrowthWeightLoadsToFile(StreamWriter? outputFile, Discretization waveDiscretization, Discretization combinedDiscretization)
    {
        if (!string.IsNullOrEmpty(MarineGrowthDataFilePath))
            WriteMarineGrowthWeightLoadsToFile(outputFile, waveDiscretization?.Time.Increment ?? 0, combinedDiscretization?.Time.Increment ?? 0);
    }

    /// <summary>
    /// Copies the marine-growth file's load cards, minus its header lines, into the output and
    /// numbers them after the existing load cases. With a null writer it opens OutputFilePath for
    /// appending, takes the offset from the file's contents and closes both files; with a given
    /// writer it uses LastLoadCaseNumber and leaves the writer to the caller. Example without
    /// interpolation: offset 400 and marine-growth cards 1 to 3 are written as 401 to 403, and
    /// LastLoadCaseNumber becomes 403.
    /// </summary>
    private void WriteMarineGrowthWeightLoadsToFile(StreamWriter? outputFile, double waveIncrement, double combinedIncrement)
    {
        var loadCaseNumberOffset = LastLoadCaseNumber;
        var lastLoadCaseNumber = 0.0;
        if (outputFile == null)
        {
            // The file is scanned before it is opened for appending, so the reader and the writer
            // never hold it at the same time.
            loadCaseNumberOffset = GetLastLoadCaseNumber();
            StreamReader? marineGrowthFile = null;

            try
            {
                outputFile = FileUtils.StreamWriterWithRetry(OutputFilePath, true);
                marineGrowthFile = FileUtils.StreamWithRetry<StreamReader>(MarineGrowthDataFilePath, 5);

                lastLoadCaseNumber = MoveLoads(marineGrowthFile, outputFile, waveIncrement, combinedIncrement, skipHeader: true, interpolate: Interpolate, loadCaseNumberOffset);

                // Closed here and again in finally; a second Close on a closed reader or writer
                // has no effect.
                marineGrowthFile.Close();
                outputFile.Close();
            }
            catch (Exception error)
            {
                Log.Error("WriteMarineGrowthWeightLoadsToFile Exception: ", error);
                throw;
            }
            finally
            {
                outputFile?.Close();
                marineGrowthFile?.Close();
            }
        }
        else
        {
            StreamReader? marineGrowthFile = null;

            try
            {
                marineGrowthFile = FileUtils.StreamWithRetry<StreamReader>(MarineGrowthDataFilePath, 5);

                lastLoadCaseNumber = MoveLoads(marineGrowthFile, outputFile, waveIncrement, combinedIncrement, skipHeader: true, interpolate: Interpolate, loadCaseNumberOffset);
            }
            catch (Exception error)
            {
                Log.Error("WriteMarineGrowthWeightLoadsToFile Exception: ", error);
                throw;
            }
            finally
            {
                marineGrowthFile?.Close();
            }
        }

        // A result of 0 means no marine-growth load cards were moved.
        FoundMarineGrowthWeightLoads = lastLoadCaseNumber != 0;
        // MoveLoads reports numbers before the offset is added, so the offset is added back here;
        // when no cards were moved, LastLoadCaseNumber stays at the offset.
        LastLoadCaseNumber = lastLoadCaseNumber + loadCaseNumberOffset;
    }

    /// <summary>
    /// Returns the highest load case number on lines that begin with BELOAD1 or BNLOAD, or 0 when
    /// there are none. The second whitespace-separated token is parsed as an integer that may be
    /// written with a decimal point and exponent, so a token such as 4.00000000E+02 yields 400. A
    /// missing or unparsable token becomes an exception naming the file.
    /// </summary>
    private double GetLastLoadCaseNumber()
    {
        var currentLoadCaseNumber = 0.0;
        // true makes the reader detect the encoding from a byte order mark.
        using (StreamReader reader = new(OutputFilePath, true))
        {
            string? line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.StartsWith("BELOAD1") || line.StartsWith("BNLOAD"))
                {
                    try
                    {
                        var loadCaseNumber = int.Parse(line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture);
                        currentLoadCaseNumber = Math.Max(currentLoadCaseNumber, loadCaseNumber);
                    }
                    catch (Exception error)
                    {
                        throw new Exception($"Could not determine load case number in {OutputFilePath}: {error.Message}.");
                    }
                }
            }

            return currentLoadCaseNumber;
        }
    }

    /// <summary>
    /// Builds the merged prefix from filePrefix or, when that is null or empty, from the structure
    /// file's prefix followed by withWave_; the FEM file number is appended after
    /// FileSymbol.Underscore.
    /// </summary>
    public static void GetPrefixes(string filePrefix, string structureFilePath, int femFileNumber, out string mergedPrefix)
    {
        var currentFilePrefix = filePrefix;
        var currentStructurePrefix = FileNames.GetStructureFilePrefix(Path.GetFileName(structureFilePath));

        if (string.IsNullOrEmpty(currentFilePrefix))
        {
            currentFilePrefix = currentStructurePrefix + "withWave_";
        }

        mergedPrefix = currentFilePrefix + FileSymbol.Underscore + femFileNumber;
    }

    /// <summary>
    /// Interpolation is used whenever the S-file increment differs from Config.Increment according
    /// to the NotEqual extension; otherwise the input cards keep their original step.
    /// </summary>
    private bool IsInterpolationNeeded(Discretization discretization)
    {
        return discretization.Time.Increment.NotEqual(Config.Increment);
    }

    /// <summary>
    /// Streams the input FEM file into outputFile with interpolation on and no offset, keeping its
    /// header lines; returns the highest renumbered load case number, or 0 if the input has no IEND
    /// line.
    /// </summary>
    protected double WriteInputLoadsToFile(StreamWriter outputFile, Discretization waveDiscretization, Discretization combinedDiscretization)
    {
        Log.Info(FormattableString.Invariant($"WriteInputLoadsToFile(Input file: {InputFilePath}, Output file: {((FileStream)outputFile.BaseStream)?.Name}, Increment (wave/combined) ={waveDiscretization.Time.Increment}/{combinedDiscretization.Time.Increment})"));
        using var inputFile = new StreamReader(InputFilePath);
        return MoveLoads(inputFile, outputFile, waveDiscretization.Time.Increment, combinedDiscretization.Time.Increment, skipHeader: false);
    }

    /// <summary>
    /// Copies inputFile to outputFile line by line, parsing BELOAD1 cards (four lines) and BNLOAD
    /// cards (three lines) and rewriting them with loadCaseNumberOffset added to each written
    /// number. With interpolate the cards are renumbered to the new step and missing steps are
    /// filled in; without it they are rewritten as read. Reading stops at the first IEND line,
    /// which is not copied, and the highest number seen without the offset is returned; if the
    /// stream ends with no IEND, 0 is returned.
    /// </summary>
    internal static double MoveLoads(StreamReader inputFile, StreamWriter outputFile, double originalTimeStep, double newTimeStep, bool skipHeader = false, bool interpolate = true, double loadCaseNumberOffset = 0d)
    {
        Log.Info(FormattableString.Invariant($"MoveLoads(Input file: {((FileStream?)inputFile?.BaseStream)?.Name}, Output file: {((FileStream?)outputFile?.BaseStream)?.Name}, originalTimeStep: {originalTimeStep}, newTimeStep: {newTimeStep}, skipHeader: {skipHeader}, interpolate: {interpolate}, loadCaseNumberOffset: {loadCaseNumberOffset})"));
        try
        {
            // Heap and previous card live for the whole file, so a card is linked with earlier
            // cards of the same index-4 value regardless of the lines between them.
            var beLoad1CardHeap = new List<double[]>();
            var bnLoadCard = Array.Empty<double>();
            var lastLoadCaseNumber = 0.0;

            while (!inputFile.EndOfStream)
            {
                var line = inputFile.ReadLine();

                if (line is null)
                {
                    continue;
                }

                if (line.StartsWith("BELOAD1"))
                {
                    // The three continuation lines are read directly; a card cut off at the end of
                    // the stream gives a null line, and the conversion then throws, which is
                    // logged and rethrown.
                    var readCard = ConvertBeLoad1CardToArray(new[] { line, inputFile.ReadLine(), inputFile.ReadLine(), inputFile.ReadLine() });

                    if (!interpolate)
                    {
                        // The number recorded is the card's own, before the offset, which is
                        // applied only when writing.
                        lastLoadCaseNumber = Math.Max(readCard[0], lastLoadCaseNumber);
                        WriteBeLoad1CardToFile(readCard, outputFile, loadCaseNumberOffset);
                    }
                    else
                    {
                        var cardsForNewFile = TakeNextBeload1CardAndGetCardsForTheNewFile(readCard, ref beLoad1CardHeap, originalTimeStep, newTimeStep);

                        // Inserted cards carry intermediate numbers, so the maximum is taken over
                        // all of them.
                        cardsForNewFile.ForEach(c => { lastLoadCaseNumber = Math.Max(c[0], lastLoadCaseNumber); });
                        WriteBeLoad1CardsToFile(cardsForNewFile, outputFile, loadCaseNumberOffset);
                    }

                    continue;
                }

                if (line.StartsWith("BNLOAD"))
                {
                    var readCard = ConvertBnLoadCardToArray(new[] { line, inputFile.ReadLine(), inputFile.ReadLine() });

                    if (!interpolate)
                    {
                        lastLoadCaseNumber = Math.Max(readCard[0], lastLoadCaseNumber);
                        WriteBnLoadCardToFile(readCard, outputFile, loadCaseNumberOffset);
                    }
                    else
                    {
                        var cardsForNewFile = TakeNextBnloadCardAndGetCardsForTheNewFile(readCard, ref bnLoadCard, originalTimeStep, newTimeStep);

                        cardsForNewFile.ForEach(c => { lastLoadCaseNumber = Math.Max(c[0], lastLoadCaseNumber); });
                        WriteBnLoadCardsToFile(cardsForNewFile, outputFile, loadCaseNumberOffset);
                    }

                    continue;
                }

                // IEND ends the copy; the caller appends its own IEND after adding further cards.
                if (line.StartsWith("IEND"))
                {
                    return lastLoadCaseNumber;
                }

                // skipHeader is set by the marine-growth step, whose header lines would otherwise
                // be copied into the middle of the output.
                if (skipHeader)
                {
                    var inspect = line.Trim();
                    if (inspect.StartsWith("IDENT") || inspect.StartsWith("DATE") || inspect.StartsWith("PROGRAM") || inspect.StartsWith("COMPUTER") || inspect.StartsWith("USER"))
                        continue;
                }

                // Any other line, including other card types, is copied unchanged.
                outputFile.WriteLine(line);
            }
        }
        catch (Exception error)
        {
            Log.Error(error);
            throw;
        }

        return 0.0;
    }

    /// <summary>
    /// Reads the load case number from columns 10 to 24 of a BNLOAD first line, rounds it, maps it
    /// to the finer step and rebuilds the first line with fixed factor fields.
    /// </summary>
    internal static string ChangeLoadCaseNumberInBnLoadCardFirstLine(string cardFirstLine, double originalTimeStep, double targetTimeStep)
    {
        return BnLoadLineWithLoadCaseNumber(GetLoadCaseNumberAfterInterpolation(Convert.ToDouble(cardFirstLine.Substring(10, 15).Trim(), CultureInfo.InvariantCulture).ToInt(), originalTimeStep, targetTimeStep));
    }

    private static string BnLoadLineWithLoadCaseNumber(int loadCaseNumber)
    {
        return "BNLOAD   " + Helpers.DoubleToString(loadCaseNumber) + "  " + "1.00000000E+00" + "  " + "0.00000000E+00" + "  " + "0.00000000E+00";
    }

    /// <summary>
    /// Same as the BNLOAD variant above, producing a BELOAD1 first line.
    /// </summary>
    internal static string ChangeLoadCaseNumberInBeLoad1CardFirstLine(string cardFirstLine, double originalTimeStep, double targetTimeStep)
    {
        return BeLoad1LineWithLoadCaseNumber(GetLoadCaseNumberAfterInterpolation(Convert.ToDouble(cardFirstLine.Substring(10, 15).Trim(), CultureInfo.InvariantCulture).ToInt(), originalTimeStep, targetTimeStep));
    }

    private static string BeLoad1LineWithLoadCaseNumber(int loadCaseNumber)
    {
        return "BELOAD1  " + Helpers.DoubleToString(loadCaseNumber) + "  " + "1.00000000E+00" + "  " + "0.00000000E+00" + "  " + "0.00000000E+00";
    }

    /// <summary>
    /// Parses every space-separated field after the first eight characters; unparsable fields
    /// become 0 through InvariantParse, and any exception, such as a card shorter than eight
    /// characters, is logged and gives null.
    /// </summary>
    internal static double[] ConvertCardToArray(string card)
    {
        try
        {
            return Array.ConvertAll(card.Substring(8).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), InvariantParse);
        }
        catch (Exception error)
        {
            Log.Error(error);
            return null!;
        }
    }

    /// <summary>
    /// The TryParse result is ignored, so a failed parse yields 0 rather than an exception.
    /// </summary>
    private static double InvariantParse(string input)
    {
        double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out var result);
        return result;
    }

    internal static double[] ConvertBeLoad1CardToArray(string[] strings)
    {
        return new[]
        {
            Convert.ToDouble(strings[0].Substring(10, 14), CultureInfo.InvariantCulture),
            0d,
            0d,
            0d,
            Convert.ToDouble(strings[1].Substring(10, 14), CultureInfo.InvariantCulture),
            Convert.ToDouble(strings[1].Substring(25, 15), CultureInfo.InvariantCulture),
            Convert.ToDouble(strings[1].Substring(41, 15), CultureInfo.InvariantCulture),
            0d,
            Convert.ToDouble(strings[2].Substring(9, 15), CultureInfo.InvariantCulture),
            Convert.ToDouble(strings[2].Substring(25, 15), CultureInfo.InvariantCulture),
            Convert.ToDouble(strings[2].Substring(41, 15), CultureInfo.InvariantCulture),
            Convert.ToDouble(strings[2].Substring(57), CultureInfo.InvariantCulture),
            Convert.ToDouble(strings[3].Substring(9, 15), CultureInfo.InvariantCulture),
            Convert.ToDouble(strings[3].Substring(25, 15), CultureInfo.InvariantCulture),
            Convert.ToDouble(strings[3].Substring(41, 15), CultureInfo.InvariantCulture),
            0d,
        };
    }

    internal static double[] ConvertBnLoadCardToArray(string[] strings)
    {
        return new[]
        {
            Convert.ToDouble(strings[0].Substring(10, 14), CultureInfo.InvariantCulture),
            0d,
            0d,
            0d,
            Convert.ToDouble(strings[1].Substring(10, 14), CultureInfo.InvariantCulture),
            0d,
            Convert.ToDouble(strings[1].Substring(41, 15), CultureInfo.InvariantCulture),
            Convert.ToDouble(strings[1].Substring(57), CultureInfo.InvariantCulture),
            Convert.ToDouble(strings[2].Substring(9, 15), CultureInfo.InvariantCulture),
            Convert.ToDouble(strings[2].Substring(25, 15), CultureInfo.InvariantCulture),
            Convert.ToDouble(strings[2].Substring(41, 15), CultureInfo.InvariantCulture),
            Convert.ToDouble(strings[2].Substring(57), CultureInfo.InvariantCulture)
        };
    }

    /// <summary>
    /// Indexes interpolated between two cards; every other index of an inserted card stays 0,
    /// matching the converters' zero entries. Index 0 is included, so inserted cards get
    /// intermediate load case numbers.
    /// </summary>
    private static readonly int[] BeLoad1InterpolationSpots = { 0, 4, 5, 6, 8, 9, 10, 11, 12, 13, 14 };
    /// <summary>
    /// Same for BNLOAD arrays; index 5 is left out because it is always 0.
    /// </summary>
    private static readonly int[] BnLoadInterpolationSpots = { 0, 4, 6, 7, 8, 9, 10, 11 };
    /// <summary>
    /// Number of cards inserted between two consecutive original cards: the rounded step ratio
    /// minus 1, or 0 when the new step is zero. Example: 0.2 to 0.05 gives 4 - 1 = 3.
    /// </summary>
    internal static int GetNumberOfLoadCardsInInterpolation(double originalTimeStep, double newTimeStep)
    {
        return newTimeStep.IsZero() ? 0 : (originalTimeStep / newTimeStep).ToInt() - 1;
    }

    /// <summary>
    /// Decides which cards to write for the next BELOAD1 card, keeping a heap of earlier cards with
    /// the same index-4 value. The card's number is first mapped to the finer step in place. A
    /// differing index 4 clears the heap; an empty heap or a card with the same number as the first
    /// heap card is written alone and pushed. A card exactly one mapped step after the first heap
    /// card is interpolated against it and written after the inserted cards. Any other card
    /// restarts the heap.
    /// </summary>
    internal static List<double[]> TakeNextBeload1CardAndGetCardsForTheNewFile(double[] newBeLoad1Card, ref List<double[]> beLoad1CardHeap, double originalTimeStep, double targetTimeStep)
    {
        try
        {
            var cardsForNewFile = new List<double[]>();
            newBeLoad1Card[0] = GetLoadCaseNumberAfterInterpolation(newBeLoad1Card[0].ToInt(), originalTimeStep, targetTimeStep);

            if (NextBeload1CardBelongToNewElement(newBeLoad1Card, beLoad1CardHeap))
            {
                beLoad1CardHeap.Clear();
            }

            if (!beLoad1CardHeap.Any() || NextBeload1CardHadSameLlcAsFirstCardOnStackAndShallNotBeInterpolated(newBeLoad1Card, beLoad1CardHeap))
            {
                beLoad1CardHeap.Add(newBeLoad1Card);
                cardsForNewFile.Add(newBeLoad1Card);
                return cardsForNewFile;
            }

            // Distance between two consecutive mapped numbers, equal to the rounded step ratio;
            // with ratio 4, numbers 1 and 2 map to 1 and 5, so the step is 4.
            var numberOfStepsInBetweenCards = GetLoadCaseNumberAfterInterpolation(2, originalTimeStep, targetTimeStep) - GetLoadCaseNumberAfterInterpolation(1, originalTimeStep, targetTimeStep);
            if (NextBeload1CardShallBeInterpolatedWithFirstCardOnHeap(newBeLoad1Card, beLoad1CardHeap, numberOfStepsInBetweenCards))
            {
                beLoad1CardHeap.Add(newBeLoad1Card);
                // Interpolates between the first heap card and the new one; with 3 inserted cards
                // and numbers 1 and 5 this gives cards 1, 2, 3, 4 and 5.
                cardsForNewFile.AddRange(InterpolateAllValuesInArrays(beLoad1CardHeap.First(), beLoad1CardHeap.Last(), GetNumberOfLoadCardsInInterpolation(originalTimeStep, targetTimeStep), BeLoad1InterpolationSpots));
                if (cardsForNewFile.Any())
                {
                    // The first card was already written when it arrived, so only the inserted
                    // cards and the new card are returned.
                    cardsForNewFile.RemoveAt(0);
                }
                else
                {
                    // With nothing to insert the list is empty, so the new card is written alone.
                    cardsForNewFile.Add(newBeLoad1Card);
                }
                // Dropping the first card makes the next comparison use the following heap entry;
                // after a plain pair the heap [1, 5] becomes [5], and card 9 then continues the
                // series.
                beLoad1CardHeap.RemoveAt(0);
                return cardsForNewFile;
            }

            beLoad1CardHeap.Clear();
            beLoad1CardHeap.Add(newBeLoad1Card);
            cardsForNewFile.Add(newBeLoad1Card);
            return cardsForNewFile;
        }
        catch (NullReferenceException error)
        {
            // Logs which argument was null before rethrowing.
            Log.Error("Something went wrong in TakeNextBeload1CardAndGetCardsForTheNewFile: ", error);
            if (newBeLoad1Card == null) Log.Error($"newBeLoad1Card was null");
            if (beLoad1CardHeap == null) Log.Error($"beLoad1CardHeap was null");
            throw;
        }
    }

    /// <summary>
    /// Index 0 holds whole numbers set from GetLoadCaseNumberAfterInterpolation, so == compares
    /// them exactly; index 4 must match as well.
    /// </summary>
    private static bool NextBeload1CardShallBeInterpolatedWithFirstCardOnHeap(IReadOnlyList<double> newBeLoad1Card, IReadOnlyCollection<double[]> beLoad1CardHeap, int numberOfStepsInBetweenCards)
    {
        return beLoad1CardHeap.Any() && newBeLoad1Card[0] == beLoad1CardHeap.First()[0] + numberOfStepsInBetweenCards && newBeLoad1Card[4] == beLoad1CardHeap.First()[4];
    }

    /// <summary>
    /// True for a repeated card with the same number and index-4 value as the first heap card; it
    /// is written unchanged and added to the heap.
    /// </summary>
    private static bool NextBeload1CardHadSameLlcAsFirstCardOnStackAndShallNotBeInterpolated(IReadOnlyList<double> newBeLoad1Card, IReadOnlyCollection<double[]> beLoad1CardHeap)
    {
        return beLoad1CardHeap.Any() && newBeLoad1Card[0] == beLoad1CardHeap.First()[0] && newBeLoad1Card[4] == beLoad1CardHeap.First()[4];
    }

    /// <summary>
    /// A different index-4 value from the first heap card ends the current series.
    /// </summary>
    private static bool NextBeload1CardBelongToNewElement(IReadOnlyList<double> newBeLoad1Card, IReadOnlyCollection<double[]> beLoad1CardHeap)
    {
        return beLoad1CardHeap.Any() && !(newBeLoad1Card[4] == beLoad1CardHeap.First()[4]);
    }

    /// <summary>
    /// Returns the first card, then numberOfInterpolations evenly spaced cards, then the second
    /// card. The end entries are the passed arrays themselves; inserted arrays are new and are
    /// filled only at interpolationSpots.
    /// </summary>
    internal static List<double[]> InterpolateAllValuesInArrays(double[] cardArray1, double[] cardArray2, int numberOfInterpolations, int[] interpolationSpots)
    {
        // A zero count returns an empty list, not the two end cards. Callers drop the first
        // entry only when the list is not empty, and otherwise write the new card themselves.
        if (cardArray1 == null || cardArray2 == null || numberOfInterpolations == 0 || interpolationSpots == null) return new List<double[]>();
        var interpolatedArrays = new List<double[]>() { cardArray1 };
        for (var i = 0; i < numberOfInterpolations; i++)
        {
            var interpolatedArray = new double[cardArray1.Length];
            foreach (var index in interpolationSpots)
            {
                // Weights run from 1/(n+1) to n/(n+1), so neither end value is repeated; for n = 3
                // they are 0.25, 0.5 and 0.75.
                interpolatedArray[index] = GetInterpolatedValue(cardArray1[index], cardArray2[index], GetWeightValue(i, numberOfInterpolations));
            }

            interpolatedArrays.Add(interpolatedArray);
        }

        interpolatedArrays.Add(cardArray2);
        return interpolatedArrays;
    }

    private static double GetWeightValue(double d, double n)
    {
        return (d + 1) / (n + 1);
    }

    /// <summary>
    /// Linear interpolation: x = 0 gives d1 and x = 1 gives d2.
    /// </summary>
    private static double GetInterpolatedValue(double d1, double d2, double x)
    {
        return d1 + (d2 - d1) * x;
    }

    /// <summary>
    /// Derives the S-file path in the working directory from Config.Prefix, using _BS in place of
    /// _BL for prefixes ending in BL1 and _S in place of _L otherwise; no FEM file name conversion
    /// is applied. Execute both reads and rewrites this path.
    /// </summary>
    [Obsolete("This should not be used as a way to get an S-File")]
    protected internal string GetSFilePath()
    {
        return Config.Prefix.EndsWith($"BL1") ? Path.Combine(Config.WorkingDirectory, Config.Prefix.ReplaceLastOccurrenceInString("_BL", "_BS")) : Path.Combine(Config.WorkingDirectory, Config.Prefix.ReplaceLastOccurrenceInString("_L", "_S"));
    }

    /// <summary>
    /// Inserts _new before the last _BL or _L of Config.Prefix, with the same BL1 test as
    /// GetSFilePath, and converts the result to a FEM file name. Called from the constructor.
    /// </summary>
    public virtual string GetOutputFileName()
    {
        return Config.Prefix.EndsWith($"BL1") ? Config.Prefix.ReplaceLastOccurrenceInString("_BL", "_new_BL").ToFemFileName() : Config.Prefix.ReplaceLastOccurrenceInString("_L", "_new_L").ToFemFileName();
    }

    /// <summary>
    /// Keeps the wave start and end times and the index start and increment, replacing only the
    /// time increment and recomputing the index end. The debug text is built only when debug
    /// logging is on; its merged times repeat the wave times because they are unchanged.
    /// </summary>
    internal static Discretization UpdatedDiscretization(Discretization discretization, double increment)
    {
        if (Log.IsDebugEnabled)
            Log.Debug($"{nameof(UpdatedDiscretization)}: WaveTime from/to: {discretization.Time.Start}/{discretization.Time.End}, WaveIndex from/to: {discretization.Index.Start}/{discretization.Index.End}, MergedTime from/to: {discretization.Time.Start}/{discretization.Time.End}, MergedIndex from/to: {discretization.Index.Start}/{GetMergedIndexEnd(discretization, increment)}");

        var incrementedTime = new Discretization.IncrementedTime(discretization.Time.Start, increment, discretization.Time.End);
        var incrementedIndex = new Discretization.IncrementedIndex(discretization.Index.Start, discretization.Index.Increment, GetMergedIndexEnd(discretization, increment));
        var mergedDiscretization = new Discretization(incrementedTime, incrementedIndex);

        Log.Info(FormattableString.Invariant($"UpdatedDiscretization: {mergedDiscretization.Time.Start}, {mergedDiscretization.Time.Increment}, {mergedDiscretization.Time.End}"));
        return mergedDiscretization;
    }

    internal static int GetMergedIndexEnd(Discretization discretization, double increment)
    {
        // Number of steps at the new increment plus the start index, rounded. Example: times 0 to
        // 600 with increment 0.1 and index start 1 give 6000 + 1 = 6001.
        return ((discretization.Time.End - discretization.Time.Start) / increment + discretization.Index.Start).ToInt();
    }

    internal static void WriteBeLoad1CardsToFile(IEnumerable<double[]> cards, StreamWriter file, double loadCaseNumberOffset)
    {
        foreach (var card in cards)
        {
            WriteBeLoad1CardToFile(card, file, loadCaseNumberOffset);
        }
    }

    private static void WriteBeLoad1CardToFile(double[] card, StreamWriter file, double loadCaseNumberOffset)
    {
        var line = GetBeLoad1Card(card, loadCaseNumberOffset);
        file.WriteLine(line);
    }

    private static void WriteBnLoadCardsToFile(IEnumerable<double[]> cards, StreamWriter file, double loadCaseNumberOffset)
    {
        foreach (var card in cards)
        {
            WriteBnLoadCardToFile(card, file, loadCaseNumberOffset);
        }
    }

    /// <summary>
    /// BNLOAD cards whose values from index 5 on are all within 1E-12 of zero are not written;
    /// BELOAD1 cards have no such check.
    /// </summary>
    private static void WriteBnLoadCardToFile(double[] card, StreamWriter file, double loadCaseNumberOffset)
    {
        if (!HasNonZeroValues(card))
        {
            return;
        }

        var line = GetBnLoadCard(card, loadCaseNumberOffset);
        file.WriteLine(line);
    }

    internal static string GetBeLoad1Card(double[] values, double loadCaseNumberOffset = 0d)
    {
        var firstLine = $"BELOAD1  {Helpers.DoubleToString(values[0] + loadCaseNumberOffset)}  1.00000000E+00  0.00000000E+00  0.00000000E+00";
        var secondCardLine = $"{new string(' ', 9)}{Helpers.DoubleToString(values[4])} {Helpers.DoubleToString(values[5])} {Helpers.DoubleToString(values[6])}  6.00000000E+00";
        var thirdCardLine = $"{new string(' ', 9)}{Helpers.DoubleToString(values[8])} {Helpers.DoubleToString(values[9])} {Helpers.DoubleToString(values[10])} {Helpers.DoubleToString(values[11])}";
        var fourthCardLine = $"{new string(' ', 9)}{Helpers.DoubleToString(values[12])} {Helpers.DoubleToString(values[13])} {Helpers.DoubleToString(values[14])}  0.00000000E+00";

        return $"{firstLine}{Environment.NewLine}{secondCardLine}{Environment.NewLine}{thirdCardLine}{Environment.NewLine}{fourthCardLine}";
    }

    private static string GetBnLoadCard(double[] values, double loadCaseNumberOffset = 0d)
    {
        var firstLine = $"BNLOAD   {Helpers.DoubleToString(values[0] + loadCaseNumberOffset)}  1.00000000E+00  0.00000000E+00  0.00000000E+00";
        var secondCardLine = $"{new string(' ', 9)}{Helpers.DoubleToString(values[4])} {" 6.00000000E+00"} {Helpers.DoubleToString(values[6])} {Helpers.DoubleToString(values[7])}";
        var thirdCardLine = $"{new string(' ', 9)}{Helpers.DoubleToString(values[8])} {Helpers.DoubleToString(values[9])} {Helpers.DoubleToString(values[10])} {Helpers.DoubleToString(values[11])}";

        return $"{firstLine}{Environment.NewLine}{secondCardLine}{Environment.NewLine}{thirdCardLine}";
    }

    /// <summary>
    /// Arrays shorter than six entries count as all zero. For BNLOAD arrays index 5 is always 0, so
    /// in effect indexes 6 to 11 decide.
    /// </summary>
    internal static bool HasNonZeroValues(double[] values)
    {
        if (values.Length < 6)
        {
            return false;
        }

        for (var index = 5; index < values.Length; index++)
        {
            if (Math.Abs(values[index]) > 1E-12)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Maps an original load case number, passed as the first argument, to its number at the finer
    /// step: rounded step ratio times (number - 1) plus 1. Example: ratio 0.2 / 0.05 = 4 maps 1 to
    /// 1, 2 to 5 and 3 to 9, leaving gaps for the inserted cards.
    /// </summary>
    internal static int GetLoadCaseNumberAfterInterpolation(int originalTimeStep, double waveTimeStep, double combTimeStep)
    {
        return ((waveTimeStep / combTimeStep).ToInt() * (originalTimeStep - 1)) + 1;
    }

    /// <summary>
    /// BNLOAD counterpart of the BELOAD1 heap logic, keeping only the previous card. If the new
    /// card has the same index-4 value and its mapped number is exactly one step after the previous
    /// card's, the inserted cards and the new card are returned; otherwise only the new card is.
    /// The previous card is replaced in every case, so a gap or a change of series starts a new
    /// pair.
    /// </summary>
    internal static List<double[]> TakeNextBnloadCardAndGetCardsForTheNewFile(double[] newBnLoadCard, ref double[] previousCard, double originalTimeStep, double targetTimeStep)
    {
        var cardsForNewFile = new List<double[]>();

        newBnLoadCard[0] = GetLoadCaseNumberAfterInterpolation(newBnLoadCard[0].ToInt(), originalTimeStep, targetTimeStep);
        var numberOfStepsInBetweenCards = GetLoadCaseNumberAfterInterpolation(2, originalTimeStep, targetTimeStep) - GetLoadCaseNumberAfterInterpolation(1, originalTimeStep, targetTimeStep);

        if (previousCard.Length != 0 &&
            (newBnLoadCard[4] - previousCard[4]).IsZero() &&
            (newBnLoadCard[0] - (previousCard[0] + numberOfStepsInBetweenCards)).IsZero())
        {
            cardsForNewFile.AddRange(InterpolateAllValuesInArrays(previousCard, newBnLoadCard, GetNumberOfLoadCardsInInterpolation(originalTimeStep, targetTimeStep), BnLoadInterpolationSpots));
            if (cardsForNewFile.Any())
            {
                // The previous card was already written on its own turn.
                cardsForNewFile.RemoveAt(0);
            }
            else
            {
                cardsForNewFile.Add(newBnLoadCard);
            }
        }
        else
        {
            cardsForNewFile.Add(newBnLoadCard);
        }

        previousCard = newBnLoadCard;

        return cardsForNewFile;
    }
}
