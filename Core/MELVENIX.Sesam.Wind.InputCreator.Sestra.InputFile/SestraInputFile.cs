/*
 * Builds Sestra input (.INP) files from templates and inspects existing ones. Each writer loads a
 * named template, taking a same-named file in ProjectDirectory over the embedded resource. It then
 * replaces placeholder tags (prefixes, damping, half time step, eigenvalue counts, output format,
 * RSEL flags) and writes the text under InputFileName in WaveWindCombinationDirectory.
 * CreateInputFile picks the writer from the analysis type and flags. The writers read the
 * instance's directories, file name, OutputMode, TopLevelSuperElement and FixedStructureType. The
 * static checks scan an existing file line by line, keyed by card name, for the FRSP SCORR value,
 * a direct-time-integration setup or a DREA line.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.Math;
using MELVENIX.Sesam.Wind.Helpers.Resource;
using MELVENIX.Sesam.Wind.Helpers.SestraWajacInpFile;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.InputFile;

public class SestraInputFile
{
    /// <summary>
    /// Strings CreateInputFile switches on; any other value matches no case, so nothing is written.
    /// </summary>
    public static class AnalysisTypes
    {
        public const string SingleSuperElement = "SingleSuperElement";
        public const string SingleSuperElementWithStressStiffening = "SingleSuperElementWithStressStiffening";
        public const string BHawC = "BHawC";
        public const string BHawCEigenvalue = "BHawCEigenvalue";
    }

    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);


    /// <summary>
    /// Static, so it serialises CopyTemplateSestraInpToFolder across all instances and threads; the
    /// file-exists check and the write then cannot interleave.
    /// </summary>
    private static readonly Lock ThisLock = new Lock();

    /// <summary>
    /// Backing fields hold either an empty string or a full path ending in a separator, as the
    /// property setters enforce.
    /// </summary>
    private string projectDirectory;
    private string waveWindCombinationDirectory;

    /// <summary>
    /// Resets the file to the embedded template of the same name. The delete must come first
    /// because CopyTemplateSestraInpToFolder returns without writing when the target exists. Any
    /// failure, including a missing resource, is logged and reported as false.
    /// </summary>
    public static bool SetInputFileToDefault(string projectFolderPath, string sestraFile)
    {
        try
        {
            System.IO.File.Delete(Helpers.File.FileUtils.GetValidatedPathUnderRoot(projectFolderPath, sestraFile));
            // The resource name is the resources namespace plus the bare file name, so sestraFile
            // must match an embedded template name exactly.
            CopyTemplateSestraInpToFolder(GetSestraInpTemplateFileContent("MELVENIX.Sesam.Wind.InputCreator.Resources." + sestraFile),
                projectFolderPath, sestraFile);

            return true;
        }
        catch (Exception e)
        {
            Log.Error("SetInputFileToDefault Exception: ", e);
            return false;
        }
    }

    /// <summary>
    /// Returns (ok, message). A missing file counts as ok with no message. Otherwise only the first
    /// FRSP card is examined, and its SCORR field must equal 1 within the 1e-13 tolerance. A file
    /// with no FRSP card, a short line or an unparsable field gives false with a message.
    /// </summary>
    internal (bool, string) ScorrIsSetToOne()
    {
        StreamReader? sr = null;
        try
        {
            // Uses the wave-wind combination folder when one is set, else the project folder; the
            // setters leave an empty string when a directory does not exist.
            var sestraInputFile = System.IO.Path.Combine(
                !string.IsNullOrEmpty(WaveWindCombinationDirectory) ? WaveWindCombinationDirectory : ProjectDirectory,
                InputFileName);
            if (!System.IO.File.Exists(sestraInputFile))
            {
                return (true, string.Empty);
            }

            // A null stream is reported as false with an empty message, unlike the other failure
            // paths.
            sr = Helpers.File.FileUtils.StreamWithRetry<StreamReader>(sestraInputFile, 5);
            if (sr == null)
            {
                return (false, string.Empty);
            }

            while (!sr.EndOfStream)
            {
                var currentLine = sr.ReadLine();
                if (string.IsNullOrEmpty(currentLine))
                {
                    continue;
                }

                var key = InpFileReader.GetKey(currentLine);
                if (key != "FRSP")
                {
                    continue;
                }
                // SCORR is read as a fixed-width field of 5 characters starting at index 15. A
                // line shorter than 20 characters throws here and lands in the catch below.
                var scorrString = currentLine.Substring(15, 5);
                sr.Close();
                // The field is parsed with the invariant culture, so "1.0" and "1." both pass
                // while "1,0" fails to parse.
                return (Basics.IsZero(1 - Convert.ToDouble(scorrString, CultureInfo.InvariantCulture), 0.0000000000001),
                    string.Empty);
            }
        }
        catch (Exception e)
        {
            Log.Error("Could not detect if SCORR is set to 1 for FRSP Exception: ", e);
            return (false, "Could not detect if SCORR is set to 1 for FRSP");
        }
        finally
        {
            sr?.Close();
        }

        // Reached only when the whole file was read without an FRSP card.
        return (false, "On the FRSP card, the value for SCORR is  not set to 1");
    }

    public static (bool, string) CheckThatFrpsScorrIsOne(string projectFolderPath, string inputFileName)
    {
        // Passing null as the wave-wind folder makes that setter store an empty string, so
        // ScorrIsSetToOne reads from projectFolderPath.
        var sestraInputFile = new SestraInputFile(projectFolderPath, null, inputFileName);
        return sestraInputFile.ScorrIsSetToOne();
    }

    /// <summary>
    /// True means the user need not edit the spatial-convergence file: it is absent, or it still
    /// looks like a direct-time-integration setup. Exceptions from
    /// CheckIfIsForDirectTimeIntegration are not caught here.
    /// </summary>
    public static bool SestraSpatialConvergenceInputFileNoUpdateNeeded(string projectFolderPath)
    {
        // MUDIFT_file maps to SESTRA_SPATIALCONVERGENCE.INP, the same template name
        // WriteInputFileSuperelement uses for that format.
        var inputFileName = GetSestraSuperelementInpFileName(SuperelementFormatType.MUDIFT_file);
        if (inputFileName == null)
        {
            return true; //no update needed by the user to run and the user can run the analysis
        }
        if (System.IO.File.Exists(Helpers.File.FileUtils.GetValidatedPathUnderRoot(projectFolderPath,inputFileName)))
        {
            var sestraInputFile = new SestraInputFile(projectFolderPath, null, inputFileName);
            return sestraInputFile.CheckIfIsForDirectTimeIntegration();
        }
        return true; //no update needed by the user to run and the user can run the analysis
    }

    /// <summary>
    /// Scans every line, not just the first match. The result is true only when there is an FRSP
    /// card, some FRSP line still holds the unfilled "#.......H#" half-time-step tag, and there is
    /// no EIGA card anywhere. Errors are logged and rethrown, unlike the other checks.
    /// </summary>
    internal bool CheckIfIsForDirectTimeIntegration()
    {
        var isForFrsp = false;
        var isForEiga = false;
        var containsSespHeaveConstant = false;
        var sestraInputFile = System.IO.Path.Combine(
            !string.IsNullOrEmpty(WaveWindCombinationDirectory) ? WaveWindCombinationDirectory : ProjectDirectory,
            InputFileName);

        StreamReader? sr = null;
        try
        {
            sr = Helpers.File.FileUtils.StreamWithRetry<StreamReader>(sestraInputFile, 5);
            while (!sr.EndOfStream)
            {
                var currentLine = sr.ReadLine();
                if (string.IsNullOrEmpty(currentLine))
                {
                    continue;
                }

                var key = InpFileReader.GetKey(currentLine);
                if (key == "FRSP")
                {
                    isForFrsp = true;
                    // A plain substring test on the FRSP line, so the tag counts wherever it
                    // appears in that line.
                    if (currentLine.Contains("#.......H#"))
                    {
                        containsSespHeaveConstant = true;
                    }

                    continue;
                }

                if (key == "EIGA")
                {
                    isForEiga = true;
                }
            }
            return (isForFrsp & containsSespHeaveConstant) && (!isForEiga);
        }
        catch (Exception e)
        {
            Log.Error("CheckIfIsForDirectTimeIntegration Exception: ", e);
            throw;
        }
        finally
        {
            sr?.Close();
        }
    }

    /// <summary>
    /// Returns true as soon as a line, after trimming, starts with DREA in any letter case under
    /// the current culture. A missing file, a null stream or any exception yields false; exceptions
    /// are swallowed without logging.
    /// </summary>
    public static bool SestraInpContainsDrea(string fileThatCanContainDrea)
    {
        StreamReader? sr = null;
        try
        {
            if (System.IO.File.Exists(fileThatCanContainDrea))
            {
                sr = Helpers.File.FileUtils.StreamWithRetry<StreamReader>(fileThatCanContainDrea, 5);
                if (sr == null)
                {
                    return false;
                }

                // The do-while reads once even on an empty file. ReadLine then returns null, and
                // continue jumps to the EndOfStream test, which ends the loop.
                do
                {
                    var currentLine = sr.ReadLine();
                    if (currentLine == null)
                    {
                        continue;
                    }

                    var trimmedLineContent = currentLine.Trim();

                    if (trimmedLineContent.StartsWith("DREA", StringComparison.CurrentCultureIgnoreCase))
                    {
                        sr.Close();
                        return true;
                    }
                } while (!sr.EndOfStream);

                sr.Close();
            }
        }
        catch (Exception)
        {
            // ignored
        }
        finally
        {
            sr?.Close();
        }

        return false;
    }

    /// <summary>
    /// The setter normalises the path. An existing directory such as "C:\proj\ " becomes
    /// "C:\proj\": trailing spaces and backslashes are trimmed and one separator is appended. A
    /// missing directory or null gives an empty string. Directory existence is checked only at
    /// assignment.
    /// </summary>
    public string ProjectDirectory
    {
        get => projectDirectory;
        set
        {
            if (Directory.Exists(value))
            {
                projectDirectory = Path.GetFullPath(value.TrimEnd(' ', '\\')) + Path.DirectorySeparatorChar;
            }
            else
            {
                projectDirectory = string.Empty;
            }
        }
    }

    /// <summary>
    /// Same normalisation as ProjectDirectory. This folder is where every writer puts its output.
    /// </summary>
    public string WaveWindCombinationDirectory
    {
        get => waveWindCombinationDirectory;
        set
        {
            if (Directory.Exists(value))
            {
                waveWindCombinationDirectory = Path.GetFullPath(value.TrimEnd(' ', '\\')) + Path.DirectorySeparatorChar;
            }
            else
            {
                waveWindCombinationDirectory = string.Empty;
            }
        }
    }

    public string InputFileName { get; set; }

    /// <summary>
    /// File|Stream (value 3) is a distinct mode that GetOutputFormat maps to "STREAM SIN". A value
    /// of 0 or any other combination makes GetOutputFormat throw.
    /// </summary>
    [Flags]
    public enum OutputModes
    {
        File = 1,
        Stream = 2,
        // The names the floating (SesamCore) tasks use: force contributions to the results file, displacements to the stream file.
        SaveForceContributionsToFileMode = File,
        DisplacementsToFileMode = Stream
    }

    public OutputModes OutputMode { get; set; }

    public string StructureFile { get; set; }
    /// <summary>
    /// Written as text into the #ITP# tag of every template.
    /// </summary>
    public int TopLevelSuperElement { get; set; } = 1;
    /// <summary>
    /// Chooses which RSEL flag set ReplaceRSelTemplateVariable writes. The superelement writer
    /// applies it only for MUDIFT_file.
    /// </summary>
    public bool FixedStructureType { get; set; } = true;

    /// <summary>
    /// The directory setters run here, so both folders must already exist when the object is built;
    /// otherwise they stay empty until reassigned.
    /// </summary>
    public SestraInputFile(string projectDirectory, string waveWindCombinationDirectory, string inputFileName)
    {
        ProjectDirectory = projectDirectory;
        WaveWindCombinationDirectory = waveWindCombinationDirectory;
        InputFileName = inputFileName;

        OutputMode = OutputModes.File;
    }

    /// <summary>
    /// Plain string concatenation, which relies on the separator the setter appends. When the
    /// folder is empty, the name resolves against the current directory.
    /// </summary>
    public string GetFileWithFullPath()
    {
        return Path.GetFullPath(WaveWindCombinationDirectory + InputFileName);
    }

    /// <summary>
    /// Builds the prefix model from the two prefixes through SestraInputPrefixesFactory and
    /// delegates to the overload below.
    /// </summary>
    public bool CreateInputFile(string structurePrefix, string loadsPrefix, string analysisType, bool doDynamicAnalysis,
        double timeStep, bool doDynamicAnalysisModalSuperposition, int numberOfEigenvalues,
        int noOfSuperElementPoints, double alphaM, double alphaK, SuperelementFormatType formatType)
    {
        var sestraInputPrefixesModel = SestraInputPrefixesFactory.CreatePrefixes(structurePrefix, loadsPrefix);

        return CreateInputFile(sestraInputPrefixesModel, analysisType, doDynamicAnalysis,
            timeStep, doDynamicAnalysisModalSuperposition, numberOfEigenvalues,
            noOfSuperElementPoints, alphaM, alphaK, formatType);
    }

    public bool CreateInputFile(SestraInputPrefixesModel prefixes, string analysisType, bool doDynamicAnalysis,
        double timeStep, bool doDynamicAnalysisModalSuperposition, int numberOfEigenvalues,
        int noOfSuperElementPoints, double alphaM, double alphaK, SuperelementFormatType formatType)
    {
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(
                    $"Starting: {nameof(CreateInputFile)} InPrefix: {prefixes.StructurePrefix}, LoadsPrefix: {prefixes.LoadsPrefix}, OutPrefix: {prefixes.ResultsPrefix}");
            }

            // Case order matters for SingleSuperElement. Time integration wins when
            // doDynamicAnalysis is set, even if modal superposition is also set. Modal
            // superposition comes next, and static is the fallback. The stress-stiffening and
            // BHawC cases ignore both dynamic flags.
            switch (analysisType)
            {
                case SestraInputFile.AnalysisTypes.SingleSuperElement
                    when doDynamicAnalysis:
                    WriteInputFileDynamicTimeIntegration(prefixes,
                        timeStep, alphaM, alphaK);
                    break;
                case SestraInputFile.AnalysisTypes.SingleSuperElement
                    when doDynamicAnalysisModalSuperposition:
                    WriteInputFileDynamicModelSuperposition(prefixes, numberOfEigenvalues,
                        alphaM, alphaK);
                    break;
                case SestraInputFile.AnalysisTypes.SingleSuperElement:
                    WriteInputFileForSingleSuperelementWithTemplate(prefixes, false);
                    break;
                case SestraInputFile.AnalysisTypes.SingleSuperElementWithStressStiffening:
                    WriteInputFileForSingleSuperelementWithTemplate(prefixes, true);
                    break;
                case SestraInputFile.AnalysisTypes.BHawC:
                    WriteInputFileSuperelement(prefixes,
                        timeStep, numberOfEigenvalues, noOfSuperElementPoints, alphaM, alphaK, false, formatType);
                    break;
                case SestraInputFile.AnalysisTypes.BHawCEigenvalue:
                    WriteInputFileSuperelement(prefixes,
                        timeStep, numberOfEigenvalues, noOfSuperElementPoints, alphaM, alphaK, true, formatType);
                    break;
            }

            Log.Debug("CreateInputFile " + InputFileName);
            // The writer methods log and rethrow their errors, but return without writing when no
            // template content is found, so true does not prove that a file was written.
            return true;
        }
        catch (Exception e)
        {
            Log.Error("CreateInputFile Exception: ", e);
            return false;
        }
    }


    /// <summary>
    /// Never overwrites: an existing target makes it return silently, before the content is even
    /// checked. Empty or null content is logged, thrown as WindDataException, logged again by the
    /// catch and rethrown.
    /// </summary>
    public static void CopyTemplateSestraInpToFolder(string templateFileContent, string folder, string inputFileName)
    {
        using (ThisLock.EnterScope())
        {
            StreamWriter? sw = null;
            try
            {
                string fil = System.IO.Path.Combine(folder, inputFileName);
                if (System.IO.File.Exists(fil))
                {
                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug("CopyTemplateSestraInpToFolder | Copy to: " + fil);
                }

                if (string.IsNullOrEmpty(templateFileContent))
                {
                    Log.Error("CopyTemplateSestraInpToFolder Template file content is null");
                    throw new WindDataException("Template file content is null");
                }

                // Opened with append false, so the template replaces any file created between the
                // existence check and this write.
                sw = Helpers.File.FileUtils.StreamWriterWithRetry(fil, false);
                sw.Write(templateFileContent);
                sw.Flush();
            }
            catch (Exception ee)
            {
                Log.Error("CopyTemplateSestraInpToFolder Exception: ", ee);
                throw;
            }
            finally
            {
                sw?.Close();
            }
        }
    }

    /// <summary>
    /// Fills the modal-superposition template. For example, 20 eigenvalues go into #EIG# as 20,
    /// right-aligned in five characters. The stiffening tag is cleared. An empty template result
    /// writes nothing and throws nothing.
    /// </summary>
    internal void WriteInputFileDynamicModelSuperposition(SestraInputPrefixesModel sestraInputPrefixesModel,
        int numberOfEigenvalues, double alphaM, double alphaK)
    {
        try
        {
            var readContent = GetTemplateFileContentFromEitherProjectFolderOrResourceDll(
                "SESTRA_DYNAMICMODALSUPERPOSITION.INP");
            if (string.IsNullOrEmpty(readContent))
            {
                return;
            }

            var modifiedContent = readContent.Replace("#STF#", string.Empty)
                .Replace("#EIG#", DoubleToStringFiveLong(numberOfEigenvalues));
            modifiedContent = modifiedContent.ReplacePrefixes(sestraInputPrefixesModel);
            // The MDAP check must run before the damping tags are replaced, because it looks for
            // those tags to decide whether the card can be commented out.
            modifiedContent = CommentOutMdapIfAlphaMAndAlphaKAreBothZeroAndNotUserPreDefined(modifiedContent, alphaM, alphaK)
                .Replace("#..ALPHAM#", DoubleToStringForMdap(alphaM))
                .Replace("#..ALPHAK#", DoubleToStringForMdap(alphaK))
                .Replace("#ITP#", TopLevelSuperElement.ToString())
                .Replace("#RNAMFORMAT#", GetOutputFormat());
            modifiedContent = ReplaceRSelTemplateVariable(FixedStructureType, modifiedContent);
            WriteContentToFileInWorkspaceFolder(modifiedContent);
        }
        catch (Exception e)
        {
            Log.Error("WriteInputFileDynamicModelSuperposition | ", e);
            throw;
        }
    }

    internal void WriteInputFileSuperelement(SestraInputPrefixesModel sestraInputPrefixesModel, double timeStep,
        int numberOfEigenvalues, int noOfSuperelements, double alphaM, double alphaK, bool forEigenValue, SuperelementFormatType formatType)
    {
        try
        {
            // MUDIFT_file overrides the eigenvalue choice: spatial convergence is used even when
            // forEigenValue is true.
            var sestraFilename = "SESTRA_SUPERELEMENT.INP";
            if(forEigenValue)
                sestraFilename = "SESTRA_SPECTRALCONVERGENCE.INP";
            if (formatType == SuperelementFormatType.MUDIFT_file)
            {
                sestraFilename = "SESTRA_SPATIALCONVERGENCE.INP";
            }
            var readContent = GetTemplateFileContentFromEitherProjectFolderOrResourceDll(sestraFilename);

            if (string.IsNullOrEmpty(readContent))
            {
                return;
            }
            const int numberOfSupPointsOffset = 6;
            // Zero or negative point counts are treated as 1, so #EI6# always includes at least
            // one block of 6.
            if (noOfSuperelements <= 0)
            {
                noOfSuperelements = 1;
            }

            // #EI6# = eigenvalues + 6 per superelement point. For example, 10 eigenvalues and 3
            // points give 10 + 18 = 28; with 0 points it is 10 + 6 = 16.
            var cardSegmentValue = numberOfEigenvalues + numberOfSupPointsOffset * noOfSuperelements;
            // "#.......H#" receives half the time step in four-decimal form. For example, 0.05
            // becomes "    0.0250", padded to ten characters.
            var modifiedContent = readContent.Replace("#STF#", string.Empty)
                .Replace("#EI6#", DoubleToStringFiveLong(cardSegmentValue))
                .Replace("#IMO#", DoubleToStringFiveLong(numberOfEigenvalues))
                .Replace("#.......H#",
                    DoubleToString(timeStep / 2));
            modifiedContent = modifiedContent.ReplacePrefixes(sestraInputPrefixesModel);

            // The eigenvalue run fixes the #ELOW#/#EHIGH# range to 0 and 1000 and leaves the
            // damping tags untouched. Only the other branch handles MDAP.
            if (forEigenValue)
            {
                modifiedContent = modifiedContent
                    .Replace("#ELOW#", "    0")
                    .Replace("#EHIGH#", "1000");
            }
            else
            {
                modifiedContent = CommentOutMdapIfAlphaMAndAlphaKAreBothZeroAndNotUserPreDefined(modifiedContent, alphaM, alphaK)
                    .Replace("#..ALPHAM#", DoubleToStringForMdap(alphaM))
                    .Replace("#..ALPHAK#", DoubleToStringForMdap(alphaK));
            }

            modifiedContent = modifiedContent.Replace("#ITP#", TopLevelSuperElement.ToString())
                .Replace("#RNAMFORMAT#", GetOutputFormat());
            if (formatType == SuperelementFormatType.MUDIFT_file)
            {
                modifiedContent = ReplaceRSelTemplateVariable(FixedStructureType, modifiedContent);
            }
            WriteContentToFileInWorkspaceFolder(modifiedContent);
        }
        catch (Exception e)
        {
            Log.Error("WriteInputFileSuperelement | ", e);
            throw;
        }
    }

    /// <summary>
    /// Fills the direct-time-integration template: half the time step, MDAP damping, top-level
    /// superelement, output format and RSEL flags, in that order.
    /// </summary>
    internal void WriteInputFileDynamicTimeIntegration(SestraInputPrefixesModel sestraInputPrefixesModel,
        double timeStep, double alphaM, double alphaK)
    {
        try
        {
            var readContent =
                GetTemplateFileContentFromEitherProjectFolderOrResourceDll("SESTRA_DYNAMICTIMEINTEGRATION.INP");
            if (string.IsNullOrEmpty(readContent))
            {
                return;
            }

            var modifiedContent = readContent.Replace("#STF#", string.Empty)
                .Replace("#.......H#",
                    DoubleToString(timeStep / 2));
            modifiedContent = modifiedContent.ReplacePrefixes(sestraInputPrefixesModel);
            modifiedContent = CommentOutMdapIfAlphaMAndAlphaKAreBothZeroAndNotUserPreDefined(modifiedContent, alphaM, alphaK)
                .Replace("#..ALPHAM#", DoubleToStringForMdap(alphaM))
                .Replace("#..ALPHAK#", DoubleToStringForMdap(alphaK))
                .Replace("#ITP#", TopLevelSuperElement.ToString())
                .Replace("#RNAMFORMAT#", GetOutputFormat());
            modifiedContent = ReplaceRSelTemplateVariable(FixedStructureType, modifiedContent);
            WriteContentToFileInWorkspaceFolder(modifiedContent);
        }
        catch (Exception e)
        {
            Log.Error("WriteInputFileDynamicTimeIntegration | ", e);
            throw;
        }
    }

    /// <summary>
    /// Leaves the content unchanged when either alpha is non-zero, or when either damping tag is
    /// missing because the template already carries user values. Otherwise every "MDAP" in the text
    /// becomes "COMM MDAP". For example, alphaM = 0 and alphaK = 0 with both tags present comments
    /// the card out.
    /// </summary>
    internal static string CommentOutMdapIfAlphaMAndAlphaKAreBothZeroAndNotUserPreDefined(string content, double alphaM, double alphaK)
    {
        return Basics.NotZero(alphaM) || Basics.NotZero(alphaK) || 
               !content.Contains("#..ALPHAM#") || !content.Contains("#..ALPHAK#") ? content : content.Replace("MDAP", "COMM MDAP");
    }

    /// <summary>
    /// Fills the static template. #STF# becomes "2." when stress stiffening is enabled and blank
    /// otherwise. No damping, time-step or eigenvalue tags are touched here.
    /// </summary>
    internal void WriteInputFileForSingleSuperelementWithTemplate(SestraInputPrefixesModel sestraInputPrefixesModel,
        bool stressStiffeningEnabled)
    {
        try
        {
            var readContent = GetTemplateFileContentFromEitherProjectFolderOrResourceDll("SESTRA_STATIC.INP");
            if (string.IsNullOrEmpty(readContent))
            {
                return;
            }

            string modifiedContent = readContent.ReplacePrefixes(sestraInputPrefixesModel);
            modifiedContent = stressStiffeningEnabled
                ? modifiedContent.Replace("#STF#", "2.")
                : modifiedContent.Replace("#STF#", string.Empty);
            modifiedContent = modifiedContent.Replace("#ITP#", TopLevelSuperElement.ToString())
                .Replace("#RNAMFORMAT#", GetOutputFormat());
            modifiedContent = ReplaceRSelTemplateVariable(FixedStructureType, modifiedContent);
            WriteContentToFileInWorkspaceFolder(modifiedContent);
        }
        catch (Exception e)
        {
            Log.Error("WriteInputFileForSingleSuperelementWithTemplate | ", e);
            throw;
        }
    }

    /// <summary>
    /// A template file in ProjectDirectory takes precedence over the embedded resource. Both pass
    /// through SestraInputBackwardCompability.EnsureOldTemplatesHaveNewTags. Any failure is logged
    /// and yields an empty string, which each writer treats as "write nothing".
    /// </summary>
    internal string GetTemplateFileContentFromEitherProjectFolderOrResourceDll(string templateInputFile)
    {
        try
        {
            var templateFile = Helpers.File.FileUtils.GetValidatedPathUnderRoot(ProjectDirectory, templateInputFile);
            string readContent;
            if (System.IO.File.Exists(templateFile))
            {
                readContent = Helpers.File.FileUtils.ReadToEndWithRetry(templateFile);
            }
            else
            {
                readContent = GetSestraInpTemplateFileContent("MELVENIX.Sesam.Wind.InputCreator.Resources." + templateInputFile);
            }
            return SestraInputBackwardCompability.EnsureOldTemplatesHaveNewTags(readContent);
        }
        catch (Exception e)
        {
            Log.Error("GetTemplateFileContentFromEitherProjectFolderOrResourceDll | ", e);
        }

        return string.Empty;
    }


    private void WriteContentToFileInWorkspaceFolder(string content)
    {
        WriteContentToFileInWorkspaceFolder(content, InputFileName);
    }

    /// <summary>
    /// Overwrites the target (append false) in WaveWindCombinationDirectory. When that folder is
    /// empty, Path.Combine returns just the file name, resolved against the current directory.
    /// </summary>
    private void WriteContentToFileInWorkspaceFolder(string content, string inputFileName)
    {
        StreamWriter? sw = null;
        try
        {
            sw = Helpers.File.FileUtils.StreamWriterWithRetry(System.IO.Path.Combine(WaveWindCombinationDirectory, inputFileName), false);
            sw.Write(content);
            sw.Flush();
        }
        catch (Exception exc)
        {
            Log.Error("WriteContentToFileInWorkspaceFolder | ", exc);
            throw;
        }
        finally
        {
            sw?.Close();
        }
    }

    private string GetOutputFormat()
    {
        return OutputMode switch
        {
            OutputModes.File | OutputModes.Stream => "STREAM SIN",
            OutputModes.Stream => "STREAM",
            OutputModes.File => "NORSAM",
            _ => throw new ArgumentOutOfRangeException()
        };
    }


    /// <summary>
    /// Rounds to a whole number and left-pads to at least five characters. Longer results are not
    /// truncated, so wide values push the following fields along.
    /// </summary>
    internal static string DoubleToStringFiveLong(double d)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0:###0.}", d).PadLeft(5);
    }

    /// <summary>
    /// Four decimals padded to at least ten characters. For example, 0.025 gives "    0.0250";
    /// values of 100000 or more overflow the ten-character field.
    /// </summary>
    internal static string DoubleToString(double d)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0:####0.0000}", d).PadLeft(10);
    }

    /// <summary>
    /// Always exactly ten characters: eight decimals, padded, then cut. For example, 0.002 gives
    /// "0.00200000", 12.5 gives "12.5000000" and -0.002 gives "-0.0020000".
    /// </summary>
    internal static string DoubleToStringForMdap(double d)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0:0.00000000}", d).PadLeft(10).Substring(0, 10);
    }

    /// <summary>
    /// Read failures are logged and rethrown as ArgumentException carrying the full text of the
    /// original exception.
    /// </summary>
    internal static string GetSestraInpTemplateFileContent(string resourceFilename)
    {
        try
        {
            return ReadResource.GetStreamContent(Assembly.GetExecutingAssembly(), resourceFilename);
        }
        catch (Exception e)
        {
            Log.Error("GetSestraInpTemplateFileContent Exception: ", e);
            throw new ArgumentException(e.ToString());
        }
    }

    /// <summary>
    /// Fills the eight RSEL flags #IS1#..#IS8#, each five characters wide. A fixed structure gets 1
    /// at positions 1 and 7. Otherwise positions 3 and 4 get -1. All other positions are 0.
    /// </summary>
    private static string ReplaceRSelTemplateVariable(bool isFixedStructureType, string content)
    {
        var doubleToStringFiveLongValueOfZero = DoubleToStringFiveLong(0);
        if (isFixedStructureType)
        {
            var doubleToStringFiveLongValueOfOneAtPosOneAndSeven = DoubleToStringFiveLong(1);
            content = content
                .Replace("#IS1#", doubleToStringFiveLongValueOfOneAtPosOneAndSeven)
                .Replace("#IS2#", doubleToStringFiveLongValueOfZero)
                .Replace("#IS3#", doubleToStringFiveLongValueOfZero)
                .Replace("#IS4#", doubleToStringFiveLongValueOfZero)
                .Replace("#IS5#", doubleToStringFiveLongValueOfZero)
                .Replace("#IS6#", doubleToStringFiveLongValueOfZero)
                .Replace("#IS7#", doubleToStringFiveLongValueOfOneAtPosOneAndSeven)
                .Replace("#IS8#", doubleToStringFiveLongValueOfZero);
        }
        else
        {
            var doubleToStringFiveLongValueOfMinusOne = DoubleToStringFiveLong(-1);
            content = content
                .Replace("#IS1#", doubleToStringFiveLongValueOfZero)
                .Replace("#IS2#", doubleToStringFiveLongValueOfZero)
                .Replace("#IS3#", doubleToStringFiveLongValueOfMinusOne)
                .Replace("#IS4#", doubleToStringFiveLongValueOfMinusOne)
                .Replace("#IS5#", doubleToStringFiveLongValueOfZero)
                .Replace("#IS6#", doubleToStringFiveLongValueOfZero)
                .Replace("#IS7#", doubleToStringFiveLongValueOfZero)
                .Replace("#IS8#", doubleToStringFiveLongValueOfZero);
        }
        return content;
    }
    /// <summary>
    /// Full_model and None choose by analysis flags; every other format uses the superelement
    /// mapping, which may return null.
    /// </summary>
    public static string GetSestraInputFileName(SuperelementFormatType formatType, bool quasiStaticAnalysisEnable,
        bool dynamicAnalysisEnable)
    {
        return formatType == SuperelementFormatType.Full_model ||
            formatType == SuperelementFormatType.None
            ? GetSestraInputFileName(quasiStaticAnalysisEnable, dynamicAnalysisEnable)
            : GetSestraSuperelementInpFileName(formatType);
    }

    /// <summary>
    /// Quasi-static takes precedence over dynamic; with neither set, modal superposition is chosen.
    /// </summary>
    public static string GetSestraInputFileName(bool quasiStaticAnalysisEnable, bool dynamicAnalysisEnable)
    {
        return quasiStaticAnalysisEnable
            ? "SESTRA_STATIC.INP"
            : dynamicAnalysisEnable 
                ? "SESTRA_DYNAMICTIMEINTEGRATION.INP"
                : "SESTRA_DYNAMICMODALSUPERPOSITION.INP";
    }

    /// <summary>
    /// These names match the templates the writers load, so the checks find the files the writers
    /// produced. Three formats share one template, and unlisted formats give null.
    /// </summary>
    public static string? GetSestraSuperelementInpFileName(SuperelementFormatType formatType)
    {
        return formatType switch
        {
            SuperelementFormatType.Structural_mass => "SESTRA_SUPERELEMENT.INP",
            SuperelementFormatType.Structure_only => "SESTRA_SUPERELEMENT.INP",
            SuperelementFormatType.File_no_loads => "SESTRA_SUPERELEMENT.INP",
            SuperelementFormatType.MUDIFT_file => "SESTRA_SPATIALCONVERGENCE.INP",
            SuperelementFormatType.Stiffness_mass => "SESTRA_SPECTRALCONVERGENCE.INP",
            _ => null
        };
    }
}
