/*
 * Prepares, runs and finishes one Framework post-processing step for a wind load case. PreExecute
 * moves the load case's WorkingDirectory into a post-processing subfolder chosen from the load
 * factors. It then validates the simulation length and any Direct Results file, clears old output,
 * and writes the journal files with their placeholders filled in. Last, it builds the command-line
 * arguments. PostExecute then zips the fatigue results, checks the Framework message file for
 * errors, and always puts WorkingDirectory back to InitialWorkingDirectory.
 * LinesToAddForFactoredResultCombination generates the load-combination commands and shifts the
 * fatigue load-case range that later replaces #LCSTART# and #LCEND#.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.DamageResults;
using MELVENIX.Sesam.Wind.Helpers;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.Math;
using MELVENIX.Sesam.Wind.Helpers.String;
using MELVENIX.Sesam.Wind.InputCreator;
using MELVENIX.Sesam.Wind.Helpers.FEMFile;
using MELVENIX.Sesam.Wind.Helpers.FrameworkMlgReader;
using SesamWindModel;
using System.Reflection;
using GALDALOR.Sesam.Commons.ExecutionModel;
using MELVENIX.Sesam.Wind.Logger;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace GALDALOR.Sesam.Wind.ExecutionModel;

/// <summary>
/// Is an execution task in the workflow, that runs fatigue and buckling or ULS
/// </summary>
public class FrameworkTask : SesamExecutableTask<SesamWindLoadcase>
{
    /// <summary>
    /// Base journal file name. Run number 0 uses it as is, and a non-zero run number is inserted
    /// before the extension, for example Framework_const2.jnl for run 2.
    /// </summary>
    private const string FrameworkConstJnl = "Framework_const.jnl";

    /// <summary>
    /// The logger is named after the declaring type, found through reflection, so every instance of
    /// this task shares one logger.
    /// </summary>
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

    /// <summary>
    /// Initializes a new instance of the <see cref="FrameworkTask"/> class
    /// </summary>
    public FrameworkTask()
    {
        // The base task compares the process exit code with ExpectedReturnCode, so any Framework
        // exit code other than 0 counts against the run.
        Application = "Framework";
        DefaultExecutableName = "framework.exe";
        ExpectedReturnCode = 0;
        Name = "Run Framework";
    }

    /// <summary>
    /// Gets or sets if this run will use 1st perm. load in ULS.
    /// </summary>
    public bool IsUlsRunWithFirstPermLoad { get; set; }

    /// <summary>
    /// Gets or sets if this run will use 2nd perm. load in ULS.
    /// </summary>
    public bool IsUlsRunWithSecondPermLoad { get; set; }

    /// <summary>
    /// Gets or sets if this run will use the Framework.jnl file with for example added points for ring-stiffeners
    /// </summary>
    public int NumberOfFrameworkJnlFileToUse { get; set; }

    /// <summary>
    /// Name under which the version and end time are written to disk, so separate numbered runs
    /// keep separate entries: run 0 gives "Framework" and run 3 gives "Framework3".
    /// </summary>
    private string ApplicationNameWithNumber
    {
        get
        {
            return $"{(NumberOfFrameworkJnlFileToUse == 0 ? "Framework" : string.Concat("Framework", NumberOfFrameworkJnlFileToUse))}";
        }
    }

    /// <summary>
    /// Is to be called after model is run, to perform various clean-up actions.
    /// </summary>
    /// <param name="scope"> Scope</param>
    /// <param name="context"> LC folder</param>
    protected override void PostExecute(IScope scope, object context)
    {
        // PreExecute has already pointed lc.WorkingDirectory at the post-processing subfolder, so
        // every file lookup below happens in that subfolder.
        SesamWindLoadcase lc = context.GetLc();
        try
        {
            Log.Info($"PostExecute FrameworkTask: {lc.WorkingDirectory}. Initial Working folder: {lc.InitialWorkingDirectory}.");
            SetJobStatus(lc);

            // Uses the same numbered name as the matching start entry written in PreExecute.
            WriteApplicationVersionUsedEndDateTimeToDisk(lc.InitialWorkingDirectory, ApplicationNameWithNumber);

            // The fatigue-damage zip is built only for runs that use neither the first nor the
            // second permanent load. ULS permanent-load runs skip it.
            if (this.IsUlsRunWithFirstPermLoad is false && this.IsUlsRunWithSecondPermLoad is false)
            {
                // FatDam reports problems into this thread-safe bag instead of throwing, and each
                // collected message is logged as an error.
                var allMessages = new ConcurrentBag<string>();
                Log.Info("Creating fatdam.zip in folder: " + lc.WorkingDirectory);
                FatDam.CreateFatDamZipFileFromFrameworkOutput(lc.WorkingDirectory, lc.UniqueId, this.NumberOfFrameworkJnlFileToUse, allMessages);
                if (allMessages.Count > 0)
                {
                    foreach (string message in allMessages)
                    {
                        Log.Error(message);
                    }
                }
            }

            // Runs after the zip step, so an error found in the message file is raised even when
            // the zip was created.
            CheckFolderForErrorsInMlgFile(lc);
        }
        catch (Exception e)
        {
            Log.Error("PostExecute ", e);
            // The exception is rethrown after logging, so the workflow still sees PostExecute
            // fail.
            throw;
        }
        finally
        {
            // Undoes the folder switch made in PreExecute, on success or failure, so later users
            // of the same load case start from the initial folder.
            lc.WorkingDirectory = lc.InitialWorkingDirectory;
        }
    }

    /// <summary>
    /// Checks only the current WorkingDirectory. A false result becomes a WindDataException, which
    /// the catch below passes to LogAndThrowException together with this method's name.
    /// </summary>
    private void CheckFolderForErrorsInMlgFile(SesamWindLoadcase lc)
    {
        try
        {
            // Passed by ref so the parser can report the failing folder. The value is not used
            // afterwards.
            string failingFolder = null;
            if (MELVENIX.Sesam.Wind.Helpers.FrameworkMlgReader.Parse.CheckFoldersForErrorInFrameworkMlgContent([lc.WorkingDirectory], ref failingFolder) == false)
            {
                throw new WindDataException("Error in FRAMEWORK.MLG");
            }
        }
        catch (Exception e)
        {
            LogAndThrowException(e, lc?.InitialWorkingDirectory, Application, nameof(CheckFolderForErrorsInMlgFile));
        }
    }

    /// <summary>
    /// Marks the combination as processing in Framework. It is called at the start of both
    /// PreExecute and PostExecute, and any exception is swallowed so a status update can never stop
    /// the run.
    /// </summary>
    private static void SetJobStatus(SesamWindLoadcase lc)
    {
        try
        {
            if (lc.Combination != null)
            {
                lc.Combination.JobStatus = "Processing in Framework";
            }
        }
        catch
        {
            //Do nothing
        }
    }

    /// <inheritdoc cref="SesamExecutableTask{T}.PreExecute"/>
    protected override void PreExecute(IScope scope, object context)
    {
        // Delegates to the private overload, which does not need the scope.
        this.PreExecute(context);
    }

    #region PreExecute

    private void PreExecute(object context)
    {
        // Everything below assumes lc.Combination and lc.Model are set, because both are read
        // before any null check.
        SesamWindLoadcase lc = context.GetLc();
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(nameof(this.PreExecute));
            }

            // Uses the invariant culture so the factors are always logged with a dot as the
            // decimal separator.
            Log.Info(FormattableString.Invariant($"Start FrameworkTask in folder: {lc.WorkingDirectory}. Initial Working folder: {lc.InitialWorkingDirectory}, fEnv: {lc.Combination.LoadFactorEnvironment}, fGrav: {lc.Combination.LoadFactorGravity}, fBuo: {lc.Combination.LoadFactorBuoyancy}"));

            // Input data is checked before WorkingDirectory is changed, so the check still runs
            // against the initial folder.
            CheckUpdateInputData(lc);

            // ULS static workspaces always use the subfolder for factors 1.0, 1.0, 1.0, whatever
            // the combination's own factors are.
            if (lc.Model.ProjectSettings.WorkspaceType == SesamWindModel.WorkspaceType.ULSStatic)
            {
                lc.WorkingDirectory = FindFolder.GetPostProcessingSubFolder(lc.InitialWorkingDirectory, NumberOfFrameworkJnlFileToUse, 1.0, 1.0, 1.0, false);
            }
            else
            {
                // Gets one subfolder per environment/buoyancy/gravity factor set. A
                // second-permanent-load run takes the last entry and every other run takes the
                // first. On an empty list, FirstOrDefault yields a default tuple with a null
                // folder, while Last throws.
                var fEnvBuoyGravTuples = FindFolder.GetListOfPostProcessingSubFolders(lc.RunWillNotUseDirectResultInputFile(), lc.Combination.LoadFactorEnvironment, lc.Combination.LoadFactorGravity, lc.Combination.LoadFactorBuoyancy, lc.InitialWorkingDirectory, NumberOfFrameworkJnlFileToUse);
                lc.WorkingDirectory = IsUlsRunWithSecondPermLoad ? fEnvBuoyGravTuples.Last().postProcessingSubFolder : fEnvBuoyGravTuples.FirstOrDefault().postProcessingSubFolder;
            }

            // Monopile design runs write a fresh copy of the execution information into the new
            // subfolder. The metadata at this point holds only the substituting variables, and the
            // full metadata is written further down.
            if (lc.Model.ProjectSettings.StructureType == StructureType.Monopile && lc.Model.ProjectSettings.WorkflowType == WorkflowType.Design)
            {
                DeleteXmlFileStoringExecutionInformation(lc);
                WriteApplicationVersionUsedToDisk(lc, lc.WorkingDirectory); //Needed as WorkingDirectory changes
                WriteMetaDataToDisk(lc, includeIterationInformation: true, writeDataForMultiStartIteration: false, onlySubstitutingVariables: true);
                WriteTimingToDisk(lc, lc.GetSimulationLength(), lc.Model.ProjectSettings.TimeStep, lc.Model.ProjectSettings.TimeIncrement, lc.Model.ProjectSettings.OutputPostProcessingTimeIncrement);
            }

            WriteSelectedAnalysisStepForTheRunToDisk(lc);

            // Rejects a simulation length below 1e-13, treating it as zero. The check comes before
            // any load-case numbers are derived from the length in
            // ReplaceVariablesInFrameworkJnlFile.
            if (lc.GetSimulationLength() < 1e-13)
            {
                LogAndThrowException("The simulation length must be greater than zero.", lc.InitialWorkingDirectory, DefaultExecutableName ?? Application);
            }

            // The subfolder may not exist yet, and the journal files written later are placed in
            // it.
            FileUtils.EnsureDirectoryExists(lc.WorkingDirectory);

            // Only runs other than the second-permanent-load run record the version start entry in
            // the initial folder.
            if (!IsUlsRunWithSecondPermLoad)
            {
                WriteApplicationVersionUsedToDisk(lc, lc.InitialWorkingDirectory, ApplicationNameWithNumber);
            }

            // The wave-loads file is looked up from the structure file and the superelement number
            // of the merge data, always in the initial folder.
            lc.SestraInputFile = FileNames.FindWaveLoadsFile(lc.StructureFilePath, lc.WindMergeData.FemFileNumber, lc.InitialWorkingDirectory);

            Log.Info($"Start FrameworkTask in folder: {lc.WorkingDirectory}. Initial Working folder: {lc.InitialWorkingDirectory}. SestraInputFile: {lc.SestraInputFile}");

            SetJobStatus(lc);
            WriteMetaDataToDisk(lc, includeIterationInformation: true, writeDataForMultiStartIteration: false, onlySubstitutingVariables: false);

            // Old output is cleared before Framework starts, so nothing left from an earlier run
            // can be mistaken for new results.
            DeletePreviouslyGeneratedOutputIfExists(lc);

            // With results computed by Sestra, the only preparation needed is to wait until the
            // Sestra output file can be read. A Direct Results file is checked and copied instead.
            if (lc.RunWillNotUseDirectResultInputFile())
            {
                if (lc.Model != null)
                {
                    CheckIfSestraOutputFileIsReadyToAccessForReadAndWaitIfNot(lc);
                }
            }
            else
            {
                if (lc.Model.ProjectSettings.WorkflowType == WorkflowType.Design || lc.Model.ProjectSettings.WorkflowType == WorkflowType.Control)
                {
                    // Both candidate paths are resolved through GetValidatedPathUnderRoot, one
                    // under the project folder and one under the initial working folder, before
                    // File.Exists is called on either.
                    var sinInProjectFile = FileUtils.GetValidatedPathUnderRoot(lc.ProjectDirectory, lc.Combination.ResultInputFile);
                    var sinInWorkingFile = FileUtils.GetValidatedPathUnderRoot(lc.InitialWorkingDirectory, lc.Combination.ResultInputFile);
                    var sinInProject = File.Exists(sinInProjectFile);
                    var sinInWorking = File.Exists(sinInWorkingFile);

                    if (!sinInProject && !sinInWorking)
                    {
                        LogAndThrowException($"The specified Direct Results file does not exist: {lc.Combination.ResultInputFile}.", lc.InitialWorkingDirectory, Application);
                    }

                    // The extension check is an exact, case-sensitive string comparison, so a file
                    // ending in ".sin" is rejected.
                    if (sinInProject && Path.GetExtension(sinInProjectFile) != ".SIN")
                    {
                        LogAndThrowException("The Direct Results file must have the file extension '.SIN'.", lc.InitialWorkingDirectory, Application);
                    }

                    if (sinInWorking && Path.GetExtension(sinInWorkingFile) != ".SIN")
                    {
                        LogAndThrowException("The Direct Results file must have the file extension '.SIN'.", lc.InitialWorkingDirectory, Application);
                    }

                    // A copy found in the project folder is copied into the initial working
                    // folder, so Framework reads it there. A file that exists only in the working
                    // folder is used where it is.
                    if (File.Exists(sinInProjectFile))
                    {
                        CopySinFileToWorkspaceFolder(lc.ProjectDirectory, lc.Combination.ResultInputFile, lc.InitialWorkingDirectory);
                    }
                }
            }

            // GetFrameworkJnl also writes every journal file into the working folder, so the
            // arguments built next point to a file that already exists.
            string frameworkJnlFile = GetFrameworkJnl(lc);
            // The generated journal is passed to Framework as its command file through the
            // /command switch.
            lc.Arguments = $"/status=new /interface=line /command={frameworkJnlFile} /forced-exit";

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{nameof(PreExecute)} Arguments: {lc?.Arguments}");
            }
        }
        catch (Exception e)
        {
            // Any failure during preparation is handed to LogAndThrowException together with the
            // initial folder.
            LogAndThrowException(e, lc.InitialWorkingDirectory, Application, nameof(this.PreExecute));
        }
    }

    /// <summary>
    /// Waits for the Sestra output only if it exists. It checks up to ten times, sleeping 1, 2, …
    /// 10 seconds after each locked check, so it waits at most 55 seconds in all. If the file is
    /// still locked after that, the method returns without reporting it.
    /// </summary>
    private static void CheckIfSestraOutputFileIsReadyToAccessForReadAndWaitIfNot(SesamWindLoadcase lc)
    {
        string sestraFile = FileNames.GetSestraFileNameIfFileExist(lc.InitialWorkingDirectory, FileNames.GetStructureFilePrefix(lc.Model.ProjectSettings.StructureFile));
        if (File.Exists(sestraFile) is false)
        {
            return;
        }

        for (int i = 1; i <= 10; i++)
        {
            if (sestraFile.IsFileLocked() is false)
            {
                Log.Info("Sestra file is ready for reading. Starting Framework.");
                return;
            }

            Log.Info($"Sestra file [{sestraFile}] is locked by another process. Waiting {i} seconds.");
            Thread.Sleep(TimeSpan.FromSeconds(i));
        }
    }

    private static void CopySinFileToWorkspaceFolder(string projectDirectory, string resultInputFile, string workingDirectory)
    {
        // Copies the Direct Results file and sets its attributes to normal, so a read-only source
        // does not leave a read-only copy.
        ExecutionFileHelper.CopyAndSetNormalAttributes(Path.Combine(projectDirectory, resultInputFile), workingDirectory, Path.Combine(workingDirectory, resultInputFile));
    }

    /// <summary>
    /// Sets lc.FrameworkJournalFile first, because GetFrameworkConstFiles, called through
    /// CreateFrameworkInput, reads that name when it builds the file list. It returns the path of
    /// the generated journal inside the working folder.
    /// </summary>
    internal string GetFrameworkJnl(SesamWindLoadcase lc)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{nameof(CopySinFileToWorkspaceFolder)}");
        }

        // Run number 0 gives "Framework_const.jnl", and run number 2 gives "Framework_const2.jnl".
        lc.FrameworkJournalFile = this.NumberOfFrameworkJnlFileToUse == 0
            ? FrameworkConstJnl
            : $"{Path.GetFileNameWithoutExtension(FrameworkConstJnl)}{this.NumberOfFrameworkJnlFileToUse}{Path.GetExtension(FrameworkConstJnl)}";

        ExecutionFileHelper.CopyTemplateFrameworkJnlToProjectFolderIfNotAlreadyExists(lc);
        CreateFrameworkInput(lc);

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{nameof(CopySinFileToWorkspaceFolder)} returning: {Path.Combine(lc.ProjectDirectory, lc.FrameworkJournalFile)}");
        }

        return Path.Combine(lc.WorkingDirectory, lc.FrameworkJournalFile);
    }

    /// <summary>
    /// Finds the results file Framework reads and returns its Framework prefix. With Sestra results
    /// this is the R1 SIN name from ExecutionFileHelper, and with a Direct Results run it is the
    /// combination's ResultInputFile. A missing name or an empty prefix is reported through
    /// LogAndThrowException.
    /// </summary>
    internal static string GetPrefix(SesamWindLoadcase lc, string application = "")
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{nameof(GetPrefix)}");
        }

        string resultToUse;
        if (lc.RunWillNotUseDirectResultInputFile())
        {
            resultToUse = ExecutionFileHelper.GetRSinFileName(lc);
            if (string.IsNullOrEmpty(resultToUse))
            {
                LogAndThrowException("Could not find the required R1.SIN results file.", lc?.InitialWorkingDirectory, application,  nameof(GetPrefix));
            }
        }
        else
        {
            resultToUse = lc.Combination.ResultInputFile;
        }

        if (string.IsNullOrEmpty(resultToUse))
        {
            LogAndThrowException("The required R1.SIN results file does not exist.", lc?.InitialWorkingDirectory, application, nameof(GetPrefix));
            return null;
        }

        string resultPrefix = FileNames.GetFrameworkFilePrefix(resultToUse);
        if (resultPrefix == string.Empty)
        {
            LogAndThrowException($"Could not find Sestra Output needed as Framework input: {resultToUse}", lc?.InitialWorkingDirectory, application, nameof(GetPrefix));
        }

        return resultPrefix;
    }

    /// <summary>
    /// Reads each journal from the project folder, fills in its placeholders, and writes it under
    /// the same name into the working folder. The writer is kept outside the loop, so the finally
    /// block can close it if a write fails partway through.
    /// </summary>
    internal void CreateFrameworkInput(SesamWindLoadcase lc)
    {
        StreamWriter streamWriter = null;
        try
        {
            List<string> frameworkFilesToPreprocess = GetFrameworkConstFiles(lc);
            var frameworkFilesToPreprocessForThisRun = new List<string>();
            frameworkFilesToPreprocessForThisRun.AddRange(frameworkFilesToPreprocess);
            // Referred journal files are added after the numbered const files, skipping names
            // already in the list, so no file is written twice.
            if (lc.FrameworkReferredJournalFiles != null)
            {
                foreach (string referredJournalFile in lc.FrameworkReferredJournalFiles)
                {
                    if (!frameworkFilesToPreprocessForThisRun.Contains(referredJournalFile))
                    {
                        frameworkFilesToPreprocessForThisRun.Add(referredJournalFile);
                    }
                }
            }

            foreach (string frameworkJnlFile in frameworkFilesToPreprocessForThisRun)
            {
                string source = Path.Combine(lc.ProjectDirectory, frameworkJnlFile);
                string dest = Path.Combine(lc.WorkingDirectory, frameworkJnlFile);
                // The placeholders are replaced with the exit commands always commented out,
                // because the print block below is appended after the original content.
                string input = this.ReplaceVariablesInFrameworkJnlFile(lc, FileUtils.ReadToEndWithRetry(source), true);

                streamWriter = FileUtils.StreamWriterWithRetry(dest, false);
                streamWriter.Write(input);

                //Only frameworkFilesToPreprocess requires  SIF to be generated
                if (frameworkFilesToPreprocess.Contains(frameworkJnlFile))
                {
                    streamWriter.Write($"{Environment.NewLine}SET PRINT DESTINATION FILE{Environment.NewLine}SET PRINT PAGE-HEIGHT 60000{Environment.NewLine}SET PRINT FILE '  '  FatigueCheckPositions{Environment.NewLine}SET PRINT PAGE-ORIENTATION LANDSCAPE{Environment.NewLine}SELECT MEMBERS ONLY ALL{Environment.NewLine}PRINT MEMBER FATIGUE-CHECK-POSITIONS (  ){Environment.NewLine}");
                }

                streamWriter.Flush();
                streamWriter.Close();

                // The written file is reset to normal attributes, just like the copied SIN file.
                ExecutionFileHelper.SetFileAttributeToNormal(dest);
            }
        }
        catch (Exception e)
        {
            LogAndThrowException(e, lc?.InitialWorkingDirectory, Application, nameof(PreExecute));
        }
        finally
        {
            streamWriter?.Close();
        }
    }

    /// <summary>
    /// Returns the main journal name followed by one numbered file per additional Framework file.
    /// For example, 2 additional files give the main name plus the names generated for 1 and 2. If
    /// Model or ProjectSettings is null, the lifted comparison is false and only the main name is
    /// returned.
    /// </summary>
    private static List<string> GetFrameworkConstFiles(SesamWindLoadcase lc)
    {
        var frameworkConstFileList = new List<string>
        {
            lc.FrameworkJournalFile
        };

        if (lc.Model?.ProjectSettings?.NumberOfAdditionalFrameworkFiles > 0)
        {
            for (int counter = 0; counter < lc.Model.ProjectSettings.NumberOfAdditionalFrameworkFiles; counter++)
            {
                frameworkConstFileList.Add(FrameworkConstJnl.GenerateInputFileNameWithNumber(counter + 1));
            }
        }

        return frameworkConstFileList;
    }

    internal string ReplaceVariablesInFrameworkJnlFile(SesamWindLoadcase lc, string content, bool addFatigueCheckPositionsPrintCommand = true)
    {
        // Replaces the placeholders one by one. The order matters where one replacement depends on
        // an earlier one, as noted below.
        double simulationLength = lc.GetSimulationLength();
        content = content.Replace("#FATIGUESTART#", lc.Combination.OffsetTime.ToString(CultureInfo.InvariantCulture));
        // The fatigue window runs from the combination's OffsetTime to an end time that
        // TimingsCalculator derives from the simulation length, the offset and FatigueStopTime.
        double fatigueEnd = TimingsCalculator.GetFatigueEndValue(simulationLength, lc.Combination.OffsetTime, lc.Combination.FatigueStopTime);
        content = content.Replace("#FATIGUEEND#", fatigueEnd.ToString(CultureInfo.InvariantCulture));

        // One load case per post-processing output step, counting both ends. For example, 600 s
        // with a 0.5 s increment gives 1200 + 1 = 1201 load cases.
        int numberOfLoadCases = (simulationLength / lc.Model.ProjectSettings.OutputPostProcessingTimeIncrement).ToInt() + 1;

        // Maps the fatigue start and end times onto load-case numbers, using the range 0 to
        // simulationLength for time and 1 to numberOfLoadCases for load cases.
        int loadCaseNumberStart = TimingsCalculator.TimeTranslatesToLoadCaseNumber(0, simulationLength, 1, numberOfLoadCases, lc.Combination.OffsetTime);
        int loadCaseNumberEnd = TimingsCalculator.TimeTranslatesToLoadCaseNumber(0, simulationLength, 1, numberOfLoadCases, fatigueEnd);

        string frameworkPrefix = GetPrefix(lc, this.Application);
        // This must come before the general #PREFIX# replacement. It adds "..\" to the
        // direct-access prefix so the results are read from the folder one level up.
        content = content.Replace("SIN-DIRECT-ACCESS #PREFIX#", "SIN-DIRECT-ACCESS ..\\#PREFIX#");
        content = content.Replace("#PREFIX#", frameworkPrefix);
        content = content.Replace("#NUMBER#", GetSuperElementNumber(lc).ToString());

        // #LCNAME# is left in place when the combination has no name.
        if (lc.Combination.Name != null)
        {
            content = content.Replace("#LCNAME#", lc.Combination.Name.RemoveSpecialCharacterForFramework());
        }

        if (lc.Model != null)
        {
            content = content.Replace("#DEPTH#", (lc.Model.ProjectSettings.Depth + lc.Combination.WaterDepthDifference).ToString(CultureInfo.InvariantCulture));
        }

        content = content.Replace("#MemberCheckResultPrefixAndFilename#", "ULS_ MCHK1")
            .Replace("#PunchCheckResultPrefixAndFilename#", "ULS_ PCHK1");

        // Prefixes EXIT commands with "%", the marker also used for the not-applicable line below,
        // so the print commands appended after the content are still reached.
        if (addFatigueCheckPositionsPrintCommand)
        {
            content = content.Replace("FILE EXIT", "% FILE EXIT").Replace("EXIT", "% EXIT");
        }

        // Runs before #LCSTART# and #LCEND# are filled in, because it moves the start and end
        // numbers through ref parameters onto the combination numbers it creates.
        string factoredResultCombinations = LinesToAddForFactoredResultCombination(lc, numberOfLoadCases, ref loadCaseNumberStart, ref loadCaseNumberEnd, this.IsUlsRunWithSecondPermLoad);
        content = content.Replace("#FactoredResultCombinations#", factoredResultCombinations);

        content = content.Replace("#LCSTART#", loadCaseNumberStart.ToString(CultureInfo.InvariantCulture));
        content = content.Replace("#LCEND#", loadCaseNumberEnd.ToString(CultureInfo.InvariantCulture));
        return content;
    }

    /// <summary>
    /// Starts with the merge data's FEM file number. For a Direct Results run, it uses the number
    /// parsed from that file's name instead. A number that fails DomainValidation falls back to 1.
    /// </summary>
    private static int GetSuperElementNumber(SesamWindLoadcase lc)
    {
        int superElementNumber = lc.WindMergeData.FemFileNumber;
        if (lc.RunWillUseDirectResultInputFile())
        {
            superElementNumber = FileNames.GetSesamFilePrefixAndNumber(lc.Combination.ResultInputFile, FileSymbol.CardImageFile, ".SIN").superelementNumber;
        }

        if (!DomainValidation.IsValidSuperelementNumber(superElementNumber))
        {
            Log.Error("Superelement number could not be retrieved. Setting it to the default: 1");
            superElementNumber = 1;
        }

        return superElementNumber;
    }

    /// <summary>
    /// Returns the CREATE LOAD-COMBINATION lines for the chosen case, or the single "not
    /// applicable" line. Only load cases whose position lies between the original start and end
    /// numbers get a line, and both ref numbers are then shifted by the offset of the new
    /// combinations.
    /// </summary>
    internal static string LinesToAddForFactoredResultCombination(SesamWindLoadcase lc, int numberOfLoadCases, ref int fatigueLcStart, ref int fatigueLcEnd, bool isUlsRunWithSecondPermLoad)
    {
        // The original start and end are copied first, because the ref values are changed inside
        // the branches while the loops still filter on the originals.
        int fatigueLcStartInput = fatigueLcStart;
        int fatigueLcEndInput = fatigueLcEnd;
        StringBuilder sb = new StringBuilder();
        const string noLoadCombinations = "% The (FactoredResultCombinations) variable is not applicable for this analysis.";

        var combination = lc.Combination;
        double fEnv = combination.LoadFactorEnvironment;
        // Environment scaling applies whenever fEnv differs from 1.0 under Basics.NotEqual.
        bool ShallApplyEnvironmentScaling() => Basics.NotEqual(fEnv, 1.0);

        // Values are written as decimal, whose default text form never uses the exponent notation
        // that a double can produce.
        decimal fEnvDecimal = (decimal)fEnv;

        // ULS static workspaces never get combinations. This branch is checked first, so it wins
        // over every other condition.
        if (lc.Model.ProjectSettings.WorkspaceType == SesamWindModel.WorkspaceType.ULSStatic)
        {
            sb.Append(noLoadCombinations);
        }
        else if (ShallApplyEnvironmentScaling() && lc.RunWillNotUseDirectResultInputFile()
                                                && Basics.IsZero(fEnv - combination.GetFirstfGrav(), 1e-13)
                                                && Basics.IsZero(fEnv - combination.GetLastfGrav(), 1e-13)
                                                && Basics.IsZero(fEnv - combination.GetFirstfBuo(), 1e-13)
                                                && Basics.IsZero(fEnv - combination.GetLastfBuo(), 1e-13))
        {
            //Previously scaled load cases already exist .SIF results files, so we just scale the ones from first cycle (we assume that just as many loadcases as in second cycle):
            int counter = 0;
            // For example, with 3 load cases, a range of 1..3 and fEnv 1.2, it writes combinations
            // 4, 5 and 6, each scaling case 1, 2 or 3 by 1.2. The range then becomes 4..6.
            for (int i = numberOfLoadCases + 1; i <= numberOfLoadCases * 2; i++)
            {
                counter++;
                if (counter >= fatigueLcStartInput && counter <= fatigueLcEndInput)
                {
                    sb.Append(FormattableString.Invariant($"CREATE LOAD-COMBINATION {i} None STATIC ( ONLY {i - numberOfLoadCases} {fEnvDecimal} ){Environment.NewLine}"));
                }
            }

            fatigueLcStart += numberOfLoadCases;
            fatigueLcEnd += numberOfLoadCases;
        }
        else if (!lc.RunUlsStaticLoadCase && lc.RunWillNotUseDirectResultInputFile())
        {
            sb.Append(noLoadCombinations);
        }
        else if (!lc.RunWillNotUseDirectResultInputFile())
        {
            if (ShallApplyEnvironmentScaling())
            {
                // Direct Results run with fEnv ≠ 1: case i is scaled into combination n + i. For
                // example, with 1201 cases, case 1 becomes combination 1202.
                int counter = 0;
                for (int i = 1; i <= numberOfLoadCases; i++)
                {
                    counter++;
                    if (counter >= fatigueLcStartInput && counter <= fatigueLcEndInput)
                    {
                        sb.Append(FormattableString.Invariant($"CREATE LOAD-COMBINATION {numberOfLoadCases + i} None STATIC ( ONLY {i} {fEnvDecimal} ){Environment.NewLine}"));
                    }
                }

                fatigueLcStart += numberOfLoadCases;
                fatigueLcEnd += numberOfLoadCases;
            }
            else
            {
                sb.Append(noLoadCombinations); //If the environmental load factor = 1 no scaling is to be performed, and nothing happens here
            }
        }
        else if (lc.Model.ProjectSettings.BuoyancyAndMarineGrowth == BuoyancyAndMarineGrowthType.Manual)
        {
            // Gravity and buoyancy factors are written minus fEnv, so each result is added on top
            // of the environmental scaling.
            decimal fGravDecimal = (decimal)(ModelFileAccess.GetGravityForThisRun(isUlsRunWithSecondPermLoad, combination) - fEnv);
            decimal fBuoDecimal = (decimal)(ModelFileAccess.GetBuoyancyForThisRun(isUlsRunWithSecondPermLoad, combination) - fEnv);

            int loadCaseNumberWithoutMarineGrowthNoSelfWeight = numberOfLoadCases + 1;

            int loadCaseNumberWithMarineGrowthNoSelfWeight = loadCaseNumberWithoutMarineGrowthNoSelfWeight + 1;
            int selfWeightLoadCaseAdded = lc.Model.ProjectSettings.IncludeSelfWeight ? 2 : 0;

            // Highest load-case number expected in the R1 results file without marine growth (n+1,
            // plus 2 with self weight) and with it (n+2, plus 2 with self weight). This decides
            // AddMarineGrowthWeightLoadCase.
            DetermineCorrectAddMarineGrowthWeightLoadCase(lc, numberOfLoadCases + 1 + selfWeightLoadCaseAdded, numberOfLoadCases + 2 + selfWeightLoadCaseAdded);

            // Self-weight cases come after the buoyancy case, and after the marine-growth case
            // when there is one.
            int selfWeightLoadCaseMarineGrowth = lc.AddMarineGrowthWeightLoadCase ? loadCaseNumberWithMarineGrowthNoSelfWeight + 1 : loadCaseNumberWithoutMarineGrowthNoSelfWeight + 1;
            int selfWeightLoadCaseNoMarineGrowth = selfWeightLoadCaseMarineGrowth + 1;

            int numberOfLoadCasesTotal = 0;
            if (lc.AddMarineGrowthWeightLoadCase)
            {
                numberOfLoadCasesTotal = 1; //Add 1 for marine growth weight
            }

            if (lc.Model.ProjectSettings.IncludeSelfWeight)
            {
                numberOfLoadCasesTotal += 2; //Add 2 for self weight
            }

            //Extend the load cases with gravity and hydrodynamic buoyancy load cases (2 added):
            int baseCaseOffset = loadCaseNumberWithoutMarineGrowthNoSelfWeight + numberOfLoadCasesTotal;
            int counter = 0;
            // For example, with n = 3, marine growth and self weight, baseCaseOffset is 4 + 3 = 7.
            // The first line is then "CREATE LOAD-COMBINATION 8 None STATIC ( ONLY 1 fEnv 4 fBuo 5
            // fGrav 6 fGrav 7 fGrav )", and the range moves by 7.
            for (int i = baseCaseOffset + 1; i <= baseCaseOffset + numberOfLoadCases; i++)
            {
                counter++;
                if (counter >= fatigueLcStartInput && counter <= fatigueLcEndInput)
                {
                    StringBuilder subSb = new StringBuilder();
                    subSb.Append(FormattableString.Invariant($"CREATE LOAD-COMBINATION {i} None STATIC ( ONLY {i - baseCaseOffset} {fEnvDecimal} {loadCaseNumberWithoutMarineGrowthNoSelfWeight} {fBuoDecimal} "));

                    if (lc.AddMarineGrowthWeightLoadCase)
                    {
                        subSb.Append(FormattableString.Invariant($"{loadCaseNumberWithMarineGrowthNoSelfWeight} {fGravDecimal} "));
                    }

                    if (lc.Model.ProjectSettings.IncludeSelfWeight)
                    {
                        subSb.Append(FormattableString.Invariant($"{selfWeightLoadCaseMarineGrowth} {fGravDecimal} {selfWeightLoadCaseNoMarineGrowth} {fGravDecimal} "));
                    }

                    subSb.Append(FormattableString.Invariant($"){Environment.NewLine}"));

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{subSb}");
                    }

                    sb.Append(subSb);
                }
            }

            fatigueLcStart += baseCaseOffset;
            fatigueLcEnd += baseCaseOffset;
        }
        else //PM
        {
            decimal fGravDecimal = (decimal)(ModelFileAccess.GetGravityForThisRun(isUlsRunWithSecondPermLoad, combination) - fEnv);
            decimal fBuoDecimal = (decimal)(ModelFileAccess.GetBuoyancyForThisRun(isUlsRunWithSecondPermLoad, combination) - fEnv);

            int selfWeightLoadCaseAdded = lc.Model.ProjectSettings.IncludeSelfWeight ? 2 : 0;

            // The expected highest case number in the R1 file is 2n without marine growth and 3n
            // with it, plus 2 when self weight is included.
            DetermineCorrectAddMarineGrowthWeightLoadCase(lc, numberOfLoadCases * 2 + selfWeightLoadCaseAdded, numberOfLoadCases * 3 + selfWeightLoadCaseAdded);

            int numberOfCasesWithoutSelfWeight = lc.AddMarineGrowthWeightLoadCase ? 3 : 2;
            //Currently the number of load cases are the ones before the inserted marine growth weight and the self weight load cases.
            int numberOfLoadCasesBefore = numberOfLoadCases * numberOfCasesWithoutSelfWeight;

            //The number of load cases added to number of load cases before per combined multiplication factor (3x) is  0 or 2. 0 if MarineGrowth and 2 if self weight:
            int numberOfAddedLoadCasesPrCombinedMultiplicationFactor = lc.Model.ProjectSettings.IncludeSelfWeight ? 2 : 0;

            //The following load cases, added to the existing ones are marine growth weight and self weight:
            int loadCaseNumberSelfWeight = numberOfLoadCasesBefore + 1;
            // The self-weight case numbers come straight after the n × P cases already present,
            // where P is 2 without marine growth and 3 with it.
            int loadCaseNumberMarineGrowthWeight = loadCaseNumberSelfWeight + 1;

            //Offset for the base cases "WO M, MPM and w/o P"
            int baseCaseOffset = lc.Model.ProjectSettings.IncludeSelfWeight ? loadCaseNumberMarineGrowthWeight : numberOfLoadCasesBefore;

            int counter = 0;
            // For example, with n = 3, marine growth and self weight, P is 3, the self-weight
            // cases are 10 and 11, and baseCaseOffset is 11. The first line is "CREATE
            // LOAD-COMBINATION 12 None STATIC ( ONLY 1 fEnv 4 fBuo 7 fGrav 10 fGrav 11 fGrav )".
            for (int i = baseCaseOffset + 1; i <= loadCaseNumberMarineGrowthWeight + numberOfLoadCases; i++)
            {
                counter++;
                if (counter >= fatigueLcStartInput && counter <= fatigueLcEndInput)
                {
                    StringBuilder subSb = new StringBuilder();

                    //Load cases w/o M1:
                    //LC 0:                i + baseCaseOffset             * e                            * g
                    subSb.Append(FormattableString.Invariant($"CREATE LOAD-COMBINATION {i} None STATIC ( ONLY {i - baseCaseOffset} {fEnvDecimal} ") +
                                                             //LC 2P:                 i + baseCaseOffset - numberOfLoadCases * (P - 1) - e (from combination)  * b
                                                             FormattableString.Invariant($"{i - (numberOfLoadCases * (numberOfCasesWithoutSelfWeight - 1)) - numberOfAddedLoadCasesPrCombinedMultiplicationFactor} {fBuoDecimal} "));

                    if (lc.AddMarineGrowthWeightLoadCase)
                    {
                        //LCS 2P:            i -  numberOfLoadCases                          - e (from combination) * r
                        subSb.Append(FormattableString.Invariant($"{i - numberOfLoadCases - numberOfAddedLoadCasesPrCombinedMultiplicationFactor} {fGravDecimal} "));
                    }

                    if (lc.Model.ProjectSettings.IncludeSelfWeight)
                    {
                        //LC 3:         loadCaseNumberSelfWeight * r  loadCaseNumberSelfWeight+1 * r
                        subSb.Append(FormattableString.Invariant($"{loadCaseNumberSelfWeight} {fGravDecimal} {loadCaseNumberSelfWeight + 1} {fGravDecimal} "));
                    }

                    subSb.Append(FormattableString.Invariant($"){Environment.NewLine}"));

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{subSb}");
                    }

                    sb.Append(subSb);
                }
            }

            fatigueLcStart += baseCaseOffset;
            fatigueLcEnd += baseCaseOffset;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"LcStart: {fatigueLcStart}, LcEnd: {fatigueLcEnd}");
        }

        // Returns an empty string when the loop's range filter matched no load case, so the
        // #FactoredResultCombinations# placeholder is then replaced with nothing.
        return sb.ToString();
    }

    /// <summary>
    /// Runs only when the marine-growth flag is still false and was not set by the static load case
    /// Sestra task. It compares the highest load-case number in the R1 SIN file with the two
    /// expected counts and sets the flag to match. A count that matches neither is reported as a
    /// settings mismatch.
    /// </summary>
    private static void DetermineCorrectAddMarineGrowthWeightLoadCase(SesamWindLoadcase lc, int loadCasesWithoutMarineGrowth, int loadCasesWithMarineGrowth)
    {
        try
        {
            if (!lc.AddMarineGrowthWeightLoadCase && !lc.AddMarineGrowthWeightLoadCaseWasSetByStaticLoadCaseSestraTask)
            {
                var r1SinFilePath = R1SinFilePath(lc);
                var loadCaseNumberInR1Sin = MELVENIX.Sesam.Wind.Helpers.FEMFile.Cards.HighestLoadCaseNumber(r1SinFilePath, lc.InitialWorkingDirectory);
                //Detect if this is run with Marine Growth or not based on R1 results
                if (((double)loadCasesWithoutMarineGrowth).NearlyEqual(loadCaseNumberInR1Sin, 1e-13))
                {
                    lc.AddMarineGrowthWeightLoadCase = false;
                }
                else if (((double)loadCasesWithMarineGrowth).NearlyEqual(loadCaseNumberInR1Sin, 1e-13))
                {
                    lc.AddMarineGrowthWeightLoadCase = true;
                }
                else
                {
                    LogAndThrowException($"Number of load cases ({loadCaseNumberInR1Sin}) does match neither the expected {loadCasesWithoutMarineGrowth} nor {loadCasesWithMarineGrowth} in {r1SinFilePath}. Please check that the settings of the post-processing run are the same as they were in the original analysis.", lc?.InitialWorkingDirectory, "Framework", nameof(DetermineCorrectAddMarineGrowthWeightLoadCase));
                }

                Log.Info($"{loadCaseNumberInR1Sin} was max. load case number. This means Marine Growth was{(lc.AddMarineGrowthWeightLoadCase ? " " : " not ")}added. Load cases read from: {r1SinFilePath}");
            }
        }
        catch (Exception e)
        {
            // Every error, including the mismatch reported above, is reported again with only its
            // message, so the original stack trace is dropped here.
            LogAndThrowException(e.Message, lc?.InitialWorkingDirectory, "Framework", nameof(DetermineCorrectAddMarineGrowthWeightLoadCase));
        }
    }

    private static string R1SinFilePath(SesamWindLoadcase lc)
    {
        try
        {
            // Builds the card-image SIN file name from the results prefix and the superelement
            // number, and places it in the initial working folder, where the Sestra results are
            // read.
            string resultFileName = FileNames.GetSesamFileName(GetPrefix(lc, "Framework"), FileSymbol.CardImageFile, GetSuperElementNumber(lc), FileExtension.Sin);
            return Path.Combine(lc.InitialWorkingDirectory, resultFileName);
        }
        catch (Exception e)
        {
            LogAndThrowException(e.Message, lc?.InitialWorkingDirectory, "Framework", nameof(R1SinFilePath));
            return null;
        }
    }

    /// <summary>
    /// Deletes old fatigue zips, _F SIN/SIF results and member and punch check listings from both
    /// the working and the initial folders.
    /// </summary>
    internal static void DeletePreviouslyGeneratedOutputIfExists(SesamWindLoadcase lc)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{nameof(DeletePreviouslyGeneratedOutputIfExists)}");
        }

        const int maxRetries = 10;
        // Makes up to ten attempts. Each failure is logged, a garbage collection is forced, and
        // the method waits one second before trying again. After ten failures the method returns
        // without throwing.
        for (int retries = 0; retries < maxRetries; retries++)
        {
            try
            {
                // The list is built fresh on every attempt, so a retry picks up only the files
                // still present.
                var filesToDelete = new List<string>();
                filesToDelete.AddRange(Directory.GetFiles(lc.WorkingDirectory, "*.fatdam.zip").ToList());
                filesToDelete.AddRange(Directory.GetFiles(lc.InitialWorkingDirectory, "*.fatdam.zip").ToList());
                filesToDelete.AddRange(Directory.GetFiles(lc.WorkingDirectory, "*_F?.SIN").ToList());
                filesToDelete.AddRange(Directory.GetFiles(lc.WorkingDirectory, "*_F?.SIF").ToList());
                filesToDelete.AddRange(Directory.GetFiles(lc.InitialWorkingDirectory, "*_F?.SIN").ToList());
                filesToDelete.AddRange(Directory.GetFiles(lc.InitialWorkingDirectory, "*_F?.SIF").ToList());
                filesToDelete.AddRange(Directory.GetFiles(lc.WorkingDirectory, "*MCHK1*.LIS").ToList());
                filesToDelete.AddRange(Directory.GetFiles(lc.InitialWorkingDirectory, "*MCHK1*.LIS").ToList());
                filesToDelete.AddRange(Directory.GetFiles(lc.WorkingDirectory, "*PCHK1*.LIS").ToList());
                filesToDelete.AddRange(Directory.GetFiles(lc.InitialWorkingDirectory, "*PCHK1*.LIS").ToList());

                foreach (var file in filesToDelete)
                {
                    file.DeleteFileIfExists();
                }
            }
            catch (Exception e)
            {
                Log.Error($"{nameof(DeletePreviouslyGeneratedOutputIfExists)} failed, will do garbage collection and retry. Exception: {e} | {e.InnerException}");
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Thread.Sleep(TimeSpan.FromSeconds(1));
                continue;
            }

            // A pass without exceptions ends the retry loop.
            return;
        }
    }

    #endregion
}
