/*
 * Checks Sestra .inp files by reading them line by line and switching on the keyword of each
 * non-empty line. IsInputFileOk picks the quasi-static or dynamic file, and
 * IsSuperelementInputFileOk picks the file for a superelement format. Each then calls one Validate
 * method, which tracks found and ok flags per keyword and runs the shared card checks for ITOP,
 * DYMA, RNAM, MATR and RCMS. Each problem is appended as a line to a newline-separated message,
 * and the result is the AND of the flags. A file that does not exist counts as valid; read errors
 * are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.Math;
using MELVENIX.Sesam.Wind.Helpers.SestraWajacInpFile;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.InputFile;

public static class SestraInputFileValidator
{
    /// <summary>
    /// IsItopOk appends this text whenever the ITOP value is neither the '#ITP#' placeholder nor
    /// the expected superelement number.
    /// </summary>
    public const string InvalidItopMessage = "ITOP must be '#ITP#'.";

    private const string RnamMissingParamsMessage = "RNAM with LOADPREFIX and RNAMFORMAT set is missing.";

    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

    /// <summary>
    /// Validate Sestra input file which contains either static loads or Dynamic loads with frequency parameter.
    /// </summary>
    /// <param name="doQuasiStaticAnalysis"> Static analysis</param>
    /// <param name="doDynamicAnalysis"> Dynamic analysis</param>
    /// <param name="fixedStructureType">Indicate if it's a fixed structure </param>
    /// <param name="structureFile"> S-File</param>
    /// <param name="projectFolderPath">Project folder path</param>
    /// <param name="msg">Error message if any</param>
    /// <returns></returns>
    public static bool IsInputFileOk(bool doQuasiStaticAnalysis, bool doDynamicAnalysis, bool fixedStructureType, string structureFile, string projectFolderPath, out string msg)
    {
        msg = string.Empty;

        // The file name depends on both analysis flags. The static validator runs whenever
        // doQuasiStaticAnalysis is set; otherwise the dynamic one runs, even when
        // doDynamicAnalysis is false.
        var inputFileName = SestraInputFile.GetSestraInputFileName(doQuasiStaticAnalysis, doDynamicAnalysis);

        var inputFileAll = FileUtils.GetValidatedPathUnderRoot(projectFolderPath, inputFileName);

        // With no file there is nothing to check, so the result is true with an empty message.
        if (!File.Exists(inputFileAll))
        {
            return true;
        }

        // FixedStructureType and StructureFile are read later by IsItopOk and by the RNAM handling
        // in the static and dynamic validators.
        var sesInput = new SestraInputFile(projectFolderPath, null, inputFileName) { FixedStructureType = fixedStructureType, StructureFile = structureFile };

        return doQuasiStaticAnalysis ? ValidateStaticInputFile(sesInput, out msg) : ValidateDynamicInputFile(sesInput, out msg);
    }

    /// <summary>
    /// Validates the superelement inp file.
    /// </summary>
    /// <param name="projectFolderPath">The project folder path.</param>
    /// <param name="formatType">Type of the format.</param>
    /// <param name="msg">The MSG.</param>
    /// <returns></returns>
    public static bool IsSuperelementInputFileOk(string projectFolderPath, SuperelementFormatType formatType, out string msg)
    {
        msg = string.Empty;

        string inputFileName = SestraInputFile.GetSestraSuperelementInpFileName(formatType);
        // A format with no superelement input file name needs no check.
        if (inputFileName is null)
        {
            return true;
        }

        string inputFileNameAll = FileUtils.GetValidatedPathUnderRoot(projectFolderPath, inputFileName);

        if (!File.Exists(inputFileNameAll))
        {
            return true;
        }

        var sestraInputFile = new SestraInputFile(projectFolderPath, null, inputFileName);

        // A case only matches when its guard's validator fails, so a passing file, or a format not
        // listed, leaves the switch and returns true. Only the guard for the actual formatType is
        // evaluated, and it fills msg. HAWC, JONSWAP and TimeDomain share ValidateSuperelement.
        switch (formatType)
        {
            case SuperelementFormatType.HAWC when !ValidateSuperelement(sestraInputFile, out msg):
            case SuperelementFormatType.JONSWAP when !ValidateSuperelement(sestraInputFile, out msg):
            case SuperelementFormatType.TimeDomain when !ValidateSuperelement(sestraInputFile, out msg):
            case SuperelementFormatType.Spectral when !ValidateSpectralInputFile(sestraInputFile, out msg):
            case SuperelementFormatType.Spatial when !ValidateSpatialInputFile(sestraInputFile, out msg):
                return false;
        }
        return true;
    }

    /// <summary>
    /// Requires all of the following: an ITOP line with an accepted value; at least one DYMA line
    /// with all DYMA lines valid; a DRED line; a MATR line whose damping field is '1.'; no IDTY,
    /// FRSP, RETR, RSEL, EIGH or EIGL card; and every RCMS line passing. The result is the AND of
    /// those conditions, and message lists each problem found.
    /// </summary>
    public static bool ValidateSuperelement(SestraInputFile inputFile, out string message)
    {
        message = string.Empty;

        bool itopFound = false;
        bool dymaFound = false;
        bool cardsMustBeDeleted = false;
        bool itopIsOk = false;
        bool dymaIsOk = false;
        bool dredFound = false;
        bool matrFound = false;
        bool dampingIsOk = false;
        // RCMS is optional. The flag starts true and is only ever cleared, so a single bad RCMS
        // line fails the file.
        bool rcmsIsOk = true;

        // The file is read from WaveWindCombinationDirectory when it is set, otherwise from
        // ProjectDirectory; the other validators resolve the path the same way.
        var path = !string.IsNullOrEmpty(inputFile.WaveWindCombinationDirectory)
                           ? inputFile.WaveWindCombinationDirectory
                           : inputFile.ProjectDirectory;

        string superElementInpFilePath = Path.Combine(path, inputFile.InputFileName);

        StreamReader? serFileReader = null;

        try
        {
            serFileReader = FileUtils.StreamWithRetry<StreamReader>(superElementInpFilePath, 5);

            while (!serFileReader.EndOfStream)
            {
                string? line = serFileReader.ReadLine();

                if (!string.IsNullOrEmpty(line))
                {
                    var keyWord = InpFileReader.GetKey(line);

                    switch (keyWord)
                    {
                        case "ITOP":
                            itopFound = true;
                            // A later ITOP line replaces the result of an earlier one.
                            itopIsOk = IsItopOk(inputFile, line, ref message);
                            break;

                        case "DYMA":
                            // IsDymaOk always returns true, which marks DYMA as found, and it
                            // folds this line's result into dymaIsOk.
                            dymaFound = IsDymaOk(ref message, line, dymaFound, ref dymaIsOk);
                            break;

                        case "IDTY":
                        case "FRSP":
                        case "RETR":
                        case "RSEL":
                        case "EIGH":
                        case "EIGL":
                            // The presence of any one of these cards fails the file.
                            cardsMustBeDeleted = true;
                            break;

                        case "DRED":
                            dredFound = true;
                            break;

                        case "MATR":
                            matrFound = true;
                            // If there are several MATR lines, the last one decides dampingIsOk.
                            dampingIsOk = DampingIsOk(line, keyWord, ref message);
                            break;

                        case "RCMS":
                            var parts = InpFileReader.GetLineParts(InpFileReader.GetContentsWithoutKey(line, keyWord));

                            // Each RCMS line gets two checks: the second value (REPR) through
                            // RcmsIsOk, then the first value, which must be an integer or '#IMO#'.
                            // For example, 'RCMS #IMO# 1' passes both, 'RCMS #IMO# 2' fails REPR,
                            // and 'RCMS ABC 1' fails the first-value check.
                            RcmsIsOk(parts, ref rcmsIsOk, ref message);

                            if (parts.Count < 1)
                            {
                                SetRcmsImoMissing(ref message);
                            }
                            else if (!int.TryParse(parts[0], out var _) && parts[0] != "#IMO#")
                            {
                                SetRcmsImoMissing(ref message);
                            }
                            break;
                    }
                }
            }

            // Messages for missing or forbidden cards are appended after the value errors
            // collected during the scan.
            UpdateMessageWithSuperelementFindings(ref message, itopFound, dymaFound, cardsMustBeDeleted, dredFound, matrFound);

            return itopIsOk && dredFound && !cardsMustBeDeleted && matrFound && dampingIsOk && rcmsIsOk && dymaIsOk;
        }
        catch (Exception ex)
        {
            Log.Error("ValidateSuperelement Exception: ", ex);
            // The exception is rethrown, so callers see read failures as exceptions rather than as
            // a false result.
            throw;
        }
        finally
        {
            serFileReader?.Close();
        }

        // This local function clears the captured rcmsIsOk flag and appends the first-value error
        // for RCMS.
        void SetRcmsImoMissing(ref string msg)
        {
            rcmsIsOk = false;
            if (!string.IsNullOrEmpty(msg))
            {
                msg += Environment.NewLine;
            }

            msg += "RCMS must contain the value '#IMO#'";
        }
    }

    /// <summary>
    /// Appends one line per missing or forbidden finding, separated by a newline from any text
    /// already in message.
    /// </summary>
    private static void UpdateMessageWithSuperelementFindings(ref string message, bool itopFound, bool dymaFound, bool cardsMustBeDeleted, bool dredFound, bool matrFound)
    {
        if (!itopFound)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += "The line 'ITOP   1.' is missing.";
        }

        if (!dymaFound)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += "DYMA with IMAS and IDAM set is missing.";
        }

        if (cardsMustBeDeleted)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += "Lines with cards 'IDTY', 'FRSP', 'RETR', 'RSEL', 'EIGH', 'EIGL' must be deleted.";
        }

        if (!dredFound)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += "'DRED' is missing.";
        }

        if (!matrFound)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += "'MATR' is missing";
        }
    }

    private static void RcmsIsOk(List<string> parts, ref bool rcmsIsOk, ref string message)
    {
        // Passes only when there are at least two values and the second is either not an integer
        // or equals 1, so an RCMS line with a single value fails. For example, ['#IMO#', '1']
        // passes and ['#IMO#', '0'] fails.
        if (parts.Count >= 2 && (!int.TryParse(parts[1], out int repr) || repr == 1))
        {
            return;
        }

        rcmsIsOk = false;
        if (!string.IsNullOrEmpty(message))
        {
            message += Environment.NewLine;
        }

        message += "RCMS must have REPR set to 1";
    }

    private static bool DampingIsOk(string line, string key, ref string message)
    {
        // The damping value is the third value after the MATR key, compared as text. Only the
        // exact string '1.' is accepted; '1', '1.0' and '1.E+00' all fail.
        var lineAsParts = InpFileReader.GetLineParts(InpFileReader.GetContentsWithoutKey(line, key));

        if (lineAsParts.Count > 2 && lineAsParts[2] == "1.")
        {
            return true;
        }

        if (!string.IsNullOrEmpty(message))
        {
            message += Environment.NewLine;
        }

        message += "The DAMP value of MATR must have the value '1.'";

        return false;
    }

    /// <summary>
    /// Runs the same scan as ValidateSuperelement but checks only ITOP, DYMA, DRED and RCMS. There
    /// is no MATR check, no forbidden-card list and no REPR check.
    /// </summary>
    internal static bool ValidateSpectralInputFile(SestraInputFile inputFile, out string message)
    {
        message = string.Empty;

        bool itopFound = false;
        bool dymaFound = false;
        bool itopIsOk = false;
        bool dymaIsOk = false;
        bool dredFound = false;
        bool rcmsIsOk = true;

        var path = !string.IsNullOrEmpty(inputFile.WaveWindCombinationDirectory) ? inputFile.WaveWindCombinationDirectory : inputFile.ProjectDirectory;
        string superElementInpFilePath = Path.Combine(path, inputFile.InputFileName);

        StreamReader? serFileReader = null;

        try
        {
            serFileReader = FileUtils.StreamWithRetry<StreamReader>(superElementInpFilePath, 5);

            while (!serFileReader.EndOfStream)
            {
                string? line = serFileReader.ReadLine();

                if (!string.IsNullOrEmpty(line))
                {
                    var keyWord = InpFileReader.GetKey(line);

                    switch (keyWord)
                    {
                        case "ITOP":
                            itopFound = true;
                            itopIsOk = IsItopOk(inputFile, line, ref message);

                            break;

                        case "DYMA":
                            dymaFound = IsDymaOk(ref message, line, dymaFound, ref dymaIsOk);

                            break;

                        case "DRED":
                            dredFound = true;
                            break;

                        case "RCMS":
                            var parts = InpFileReader.GetLineParts(InpFileReader.GetContentsWithoutKey(line, keyWord));

                            if (parts.Count < 1)
                            {
                                rcmsIsOk = false;
                                if (!string.IsNullOrEmpty(message))
                                {
                                    message += Environment.NewLine;
                                }

                                message += "RCMS must contain the value '#IMO#'";
                            }
                            else if (!int.TryParse(parts[0], out var _))
                            {
                                rcmsIsOk = parts[0] == "#IMO#";

                                if (!rcmsIsOk)
                                {
                                    if (!string.IsNullOrEmpty(message))
                                    {
                                        message += Environment.NewLine;
                                    }

                                    message += "RCMS must have the value '#IMO#'";
                                }
                            }
                            break;
                    }
                }
            }

            // Missing ITOP, DYMA or DRED each add a line after the value errors.
            UpdateMessageWithSpectralFileFindings(ref message, itopFound, dymaFound, dredFound);

            return itopIsOk && dredFound && rcmsIsOk && dymaIsOk;
        }
        catch (Exception ex)
        {
            Log.Error("ValidateSpectralInputFile Exception: ", ex);
            throw;
        }
        finally
        {
            serFileReader?.Close();
        }
    }

    private static void UpdateMessageWithSpectralFileFindings(ref string message, bool itopFound, bool dymaFound, bool dredFound)
    {
        if (!itopFound)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += "The ITOP statement is missing.";
        }

        if (!dymaFound)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += "DYMA with IMAS and IDAM set is missing.";
        }

        if (!dredFound)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += "'DRED' is missing.";
        }
    }

    /// <summary>
    /// Makes the same checks as ValidateSpectralInputFile, with its own message helper.
    /// </summary>
    internal static bool ValidateSpatialInputFile(SestraInputFile inputFile, out string message)
    {
        message = string.Empty;

        bool itopFound = false;
        bool dymaFound = false;
        bool itopIsOk = false;
        bool dymaIsOk = false;
        bool dredFound = false;
        bool rcmsIsOk = true;

        var path = !string.IsNullOrEmpty(inputFile.WaveWindCombinationDirectory) ? inputFile.WaveWindCombinationDirectory : inputFile.ProjectDirectory;

        string superElementInpFilePath = Path.Combine(path, inputFile.InputFileName);

        StreamReader? serFileReader = null;

        try
        {
            serFileReader = FileUtils.StreamWithRetry<StreamReader>(superElementInpFilePath, 5);

            while (!serFileReader.EndOfStream)
            {
                string? lineContents = serFileReader.ReadLine();

                if (!string.IsNullOrEmpty(lineContents))
                {
                    var keyWord = InpFileReader.GetKey(lineContents);

                    switch (keyWord)
                    {
                        case "ITOP":
                            itopFound = true;
                            itopIsOk = IsItopOk(inputFile, lineContents, ref message);
                            break;

                        case "DYMA":
                            dymaFound = IsDymaOk(ref message, lineContents, dymaFound, ref dymaIsOk);

                            break;

                        case "DRED":
                            dredFound = true;
                            break;

                        case "RCMS":
                            var parts = InpFileReader.GetLineParts(InpFileReader.GetContentsWithoutKey(lineContents, keyWord));

                            if (parts.Count < 1)
                            {
                                rcmsIsOk = false;
                                if (!string.IsNullOrEmpty(message))
                                {
                                    message += Environment.NewLine;
                                }

                                message += "RCMS must contain the value '#IMO#'";
                            }
                            else if (!int.TryParse(parts[0], out var _))
                            {
                                rcmsIsOk = parts[0] == "#IMO#";

                                if (!rcmsIsOk)
                                {
                                    if (!string.IsNullOrEmpty(message))
                                    {
                                        message += Environment.NewLine;
                                    }

                                    message += "RCMS must have the value '#IMO#'";
                                }
                            }
                            break;
                    }
                }
            }

            UpdateMessageWithSpatialFileFindings(ref message, itopFound, dymaFound, dredFound);

            // This explicit close is repeated by the finally block; closing the reader a second
            // time has no further effect.
            serFileReader.Close();

            return itopIsOk && dredFound && rcmsIsOk && dymaIsOk;
        }
        catch (Exception ex)
        {
            Log.Error("ValidateSpatialInputFile Exception: ", ex);
            throw;
        }
        finally
        {
            serFileReader?.Close();
        }
    }

    private static void UpdateMessageWithSpatialFileFindings(ref string message, bool itopFound, bool dymaFound, bool dredFound)
    {
        if (!itopFound)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += "The ITOP statement is missing.";
        }

        if (!dymaFound)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += "DYMA with IMAS and IDAM set is missing.";
        }

        if (!dredFound)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += "'DRED' is missing.";
        }
    }

    /// <summary>
    /// Quasi-static check: ITOP must be valid, and unless the structure is fixed, an RNAM line that
    /// IsRnamOk accepts must be present.
    /// </summary>
    internal static bool ValidateStaticInputFile(SestraInputFile inputFile, out string message)
    {
        message = string.Empty;

        bool itopFound = false;
        bool itopIsOk = false;
        // For a fixed structure RNAM is not needed: both flags start true and RNAM lines are
        // ignored.
        bool rnamFound = inputFile.FixedStructureType;
        bool rnamIsOk = inputFile.FixedStructureType;

        var path = !string.IsNullOrEmpty(inputFile.WaveWindCombinationDirectory)
                       ? inputFile.WaveWindCombinationDirectory
                       : inputFile.ProjectDirectory;

        string superElementInpFilePath = Path.Combine(path, inputFile.InputFileName);

        StreamReader? serFileReader = null;

        try
        {
            serFileReader = FileUtils.StreamWithRetry<StreamReader>(superElementInpFilePath, 5);

            while (!serFileReader.EndOfStream)
            {
                string? line = serFileReader.ReadLine();

                if (!string.IsNullOrEmpty(line))
                {
                    var keyWord = InpFileReader.GetKey(line);

                    switch (keyWord)
                    {
                        case "ITOP":
                            itopFound = true;
                            itopIsOk = IsItopOk(inputFile, line, ref message);

                            break;

                        case "RNAM":

                            if (!inputFile.FixedStructureType)
                            {
                                rnamFound = true;
                                rnamIsOk = IsRnamOk(line, ref message);
                            }
                            break;
                    }
                }
            }

            UpdateMessageWithStaticFileFindings(ref message, itopFound, rnamFound);

            return itopIsOk && rnamIsOk;
        }
        catch (Exception ex)
        {
            Log.Error("ValidateStaticInputFile Exception: ", ex);
            throw;
        }
        finally
        {
            serFileReader?.Close();
        }
    }

    private static void UpdateMessageWithStaticFileFindings(ref string message, bool itopFound, bool rnamIsFound)
    {
        if (!itopFound)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            // The static message names X because, for a structure that is not fixed, IsItopOk
            // expects the number taken from the structure file name.
            message += "The line 'ITOP   X.' is missing. Where X is the superelement number.";
        }

        if (!rnamIsFound)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += RnamMissingParamsMessage;
        }
    }

    /// <summary>
    /// Dynamic check: the same as the static check, plus at least one DYMA line, with every DYMA
    /// line having valid IMAS and IDAM.
    /// </summary>
    internal static bool ValidateDynamicInputFile(SestraInputFile inputFile, out string message)
    {
        message = string.Empty;

        var dymaFound = false;
        var dymaIsOk = false;
        var itopFound = false;
        var itopIsOk = false;
        // As in the static check, a fixed structure starts with both RNAM flags true and skips
        // RNAM lines.
        var rnamFound = inputFile.FixedStructureType;
        var rnamIsOk = inputFile.FixedStructureType;

        var path = !string.IsNullOrEmpty(inputFile.WaveWindCombinationDirectory) ? inputFile.WaveWindCombinationDirectory : inputFile.ProjectDirectory;
        string superElementInpFilePath = Path.Combine(path, inputFile.InputFileName);

        StreamReader? serFileReader = null;

        try
        {
            serFileReader = FileUtils.StreamWithRetry<StreamReader>(superElementInpFilePath, 5);

            while (!serFileReader.EndOfStream)
            {
                string? lineContents = serFileReader.ReadLine();

                if (!string.IsNullOrEmpty(lineContents))
                {
                    var keyWord = InpFileReader.GetKey(lineContents);

                    switch (keyWord)
                    {
                        case "DYMA":
                            dymaFound = IsDymaOk(ref message, lineContents, dymaFound, ref dymaIsOk);

                            break;

                        case "ITOP":
                            itopFound = true;
                            itopIsOk = IsItopOk(inputFile, lineContents, ref message);

                            break;

                        case "RNAM":

                            if (!inputFile.FixedStructureType)
                            {
                                rnamFound = true;
                                rnamIsOk = IsRnamOk(lineContents, ref message);
                            }
                            break;
                    }
                }
            }

            UpdateMessageWithDynamicFileFindings(ref message, dymaFound, itopFound, rnamFound);

            return dymaIsOk && itopIsOk && rnamIsOk;
        }
        catch (Exception ex)
        {
            Log.Error("ValidateDynamicInputFile Exception: ", ex);
            throw;
        }
        finally
        {
            serFileReader?.Close();
        }
    }

    private static void UpdateMessageWithDynamicFileFindings(ref string message, bool dymaFound, bool itopFound, bool rnamIsFound)
    {
        if (!dymaFound)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += "DYMA with IMAS and IDAM set is missing.";
        }

        if (!itopFound)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += "The line 'ITOP   1.' is missing.";
        }

        if (!rnamIsFound)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += RnamMissingParamsMessage;
        }
    }

    /// <summary>
    /// Passes when the text after the key, trimmed, splits on single spaces into two or more
    /// pieces; the pieces themselves are not checked. For example, the LOADPREFIX and RNAMFORMAT
    /// placeholders separated by one space give two pieces and pass. Repeated spaces create extra
    /// empty pieces that also count. A lone piece fails: if it is one of the two placeholders,
    /// message names the other one, and any other single piece returns false without setting a
    /// message.
    /// </summary>
    private static bool IsRnamOk(string line, ref string message)
    {
        bool rnamIsOk = false;
        var rnamParts = InpFileReader.GetContentsWithoutKey(line, "RNAM").Trim();

        if (string.IsNullOrEmpty(rnamParts))
        {
            message = RnamMissingParamsMessage;
        }
        else
        {
            var rnamPartsArray = rnamParts.Split(' ');

            if (rnamPartsArray.Length == 0)
            {
                message = "RNAM should contain '#................................................LOADPREFIX#' and '#RNAMFORMAT#'";
            }
            else if (rnamPartsArray.Length == 1)
            {
                if (rnamPartsArray[0].Equals("#................................................LOADPREFIX#", StringComparison.OrdinalIgnoreCase))
                {
                    message = "FORMAT in RNAM must be #RNAMFORMAT#";
                }
                else if (rnamPartsArray[0].Equals("#RNAMFORMAT#", StringComparison.OrdinalIgnoreCase))
                {
                    message = "RNAM should contain #................................................LOADPREFIX#";
                }
            }
            else
            {
                rnamIsOk = true;
            }
        }

        return rnamIsOk;
    }

    /// <summary>
    /// ITOP accepts the '#ITP#' placeholder, or a number parsed with the invariant culture. For a
    /// fixed structure the number must be 1; otherwise it must match the superelement number that
    /// GetStructureFilePrefixAndNumber reads from StructureFile, and a lookup result of -1 fails.
    /// For example, with that number at 3, 'ITOP   3.' passes, while 'ITOP   1.' appends
    /// InvalidItopMessage and returns false.
    /// </summary>
    private static bool IsItopOk(SestraInputFile inputFile, string line, ref string message)
    {
        var itopPart = InpFileReader.GetContentsWithoutKey(line, "ITOP").Trim();

        if (itopPart == "#ITP#")
        {
            return true;
        }

        // NumberStyles.Any also accepts exponent forms such as '3.E+00'. Matches are tested with
        // Basics.NearlyEqual using 1E-13.
        if (double.TryParse(itopPart, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var superElementNoInInpFile))
        {
            //SuperElement_1.inp should have ITOP = 1.

            if (inputFile.FixedStructureType)
            {
                if (Basics.NearlyEqual(1d, superElementNoInInpFile, 1E-13))
                {
                    return true;
                }
            }
            else
            {
                //superelement no in file name must be equal to the one in the ITOP card
                var superElementNoInFileName = FileNames.GetStructureFilePrefixAndNumber(inputFile.StructureFile).Item2;
                if (superElementNoInFileName != -1 && Basics.NearlyEqual(superElementNoInFileName, superElementNoInInpFile, 1E-13))
                {
                    return true;
                }
            }
        }

        if (!string.IsNullOrEmpty(message))
        {
            message += Environment.NewLine;
        }

        message += InvalidItopMessage;
        return false;
    }

    /// <summary>
    /// Always returns true, which callers store as dymaFound. The first DYMA line sets dymaIsOk and
    /// later lines are ANDed into it, so any bad DYMA line fails the file. The per-line check runs
    /// first and appends its own messages.
    /// </summary>
    private static bool IsDymaOk(ref string message, string line, bool dymaFound, ref bool dymaIsOk)
    {
        var localDymaIsOK = CheckIfDymaIsOk(line, ref message);

        if (!dymaFound)
        {
            dymaIsOk = localDymaIsOK;
        }
        else
        {
            dymaIsOk = dymaIsOk && localDymaIsOK;
        }

        return true;
    }

    /// <summary>
    /// Reads fixed columns: IMAS from zero-based characters 5 to 9, and IDAM from characters 10 to
    /// 14, cut short when the line is under 15 characters. Lines under 12 characters fail outright.
    /// For example, a 13-character line reads IDAM from characters 10 to 12.
    /// </summary>
    internal static bool CheckIfDymaIsOk(string line, ref string message)
    {
        // A line with any other key fails without adding a message.
        if (InpFileReader.GetKey(line) != "DYMA")
        {
            //not ok
            return false;
        }

        var dymaLongError = "DYMA must have IMAS and IDAM set.";
        var dymaInvalidValuesError = "DYMA: Illegal values specified for IMAS and/or IDAM.";


        if (line.Length < 12)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += dymaLongError;
            return false;
        }

        var imas = line.Substring(5, 5).Trim();

        var idamLength = 5;
        if (line.Length < 15)
        {
            idamLength = line.Length - 10;
        }
        var idam = line.Substring(10, idamLength).Trim();

        // The blank-field error is added only if message does not already contain it, so repeated
        // blank DYMA lines report it once.
        if (string.IsNullOrEmpty(imas) || string.IsNullOrEmpty(idam))
        {
            if (message.Contains(dymaLongError))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
            }

            message += dymaLongError;
            return false;
        }

        // Both fields must parse with NumberStyles.Number, which allows signs, a decimal point and
        // thousands separators but no exponent, so '1.E+00' is reported as an illegal value.
        if (double.TryParse(imas, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out _) &&
            double.TryParse(idam, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out _))
        {
            return true;
        }

        if (!string.IsNullOrEmpty(message))
        {
            message += Environment.NewLine;
        }

        message += dymaInvalidValuesError;
        return false;
    }
}
