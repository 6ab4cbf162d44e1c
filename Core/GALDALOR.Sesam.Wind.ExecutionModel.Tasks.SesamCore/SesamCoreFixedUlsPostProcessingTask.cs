/*
 * Runs a Sesam Core ULS frame code check as a post-processing step for one wind load case, then
 * packages the HDF5 output into ULS damage zip archives. PreExecute checks the workspace and
 * application version and points the load case at a post-processing subfolder. It then clears
 * earlier .h5 and .ulsdam.zip output, copies any direct result file, writes processed journal
 * command files and an input JSON, and stores the command-line arguments on the load case.
 * PostExecute records the end time, builds the zip archives and resets WorkingDirectory to
 * InitialWorkingDirectory, even on failure. IsUlsRunWithSecondPermLoad switches folder and load
 * factor selection from first to last, and NumberOfSesamCoreJnlFileToUse picks the journal file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using MELVENIX.Sesam.Core;
using MELVENIX.Sesam.Wind.DamageResults;
using MELVENIX.Sesam.Wind.Entitlement;
using GALDALOR.Sesam.Wind.ExecutionModel.Contexts;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.String;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.InputCreator;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;
using SesamWindModel;

namespace GALDALOR.Sesam.Wind.ExecutionModel.Tasks.SesamCore;

public sealed class SesamCoreFixedUlsPostProcessingTask : SesamCoreBaseTask
{
    /// <summary>
    /// Static so that the static DeletePreviouslyGeneratedOutputIfExists can use the same logger as
    /// the instances.
    /// </summary>
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

    private const string ApplicationDisplayName = "Sesam Core ULS";

    /// <summary>
    /// When true, the task takes the last entry of the post-processing folder list and of the
    /// gravity and buoyancy factor lists instead of the first, and PreExecute skips writing the
    /// version and metadata files.
    /// </summary>
    public bool IsUlsRunWithSecondPermLoad { get; set; }
    /// <summary>
    /// Index into the journal file names built in CreateCommandFiles, so it must lie between 0 and
    /// NumberOfAdditionalSesamCoreFiles or the array lookup there throws; it is also passed to the
    /// folder lookup and to zip creation.
    /// </summary>
    public int NumberOfSesamCoreJnlFileToUse { get; set; }

    /// <summary>
    /// Name used for the version and end-time records: for example 2 gives "Sesam Core ULS_2",
    /// while 0 gives the plain display name.
    /// </summary>
    private string ApplicationNameWithNumber =>
        NumberOfSesamCoreJnlFileToUse == 0
            ? ApplicationDisplayName
            : $"{ApplicationDisplayName}_{NumberOfSesamCoreJnlFileToUse}";

    public SesamCoreFixedUlsPostProcessingTask()
    {
        Name = "Run Sesam Core ULS Postprocessing";
    }

    protected override string GetDisplayApplicationName()
    {
        return ApplicationDisplayName;
    }

    protected override void PreExecute(IScope scope, object context)
    {
        base.PreExecute(scope, context);
        if (context is not SesamWindLoadcase loadcase)
        {
            return;
        }

        try
        {
            // The property pattern also fails when Model or ProjectSettings is null, so a missing
            // model is reported as a wrong workspace.
            if (loadcase.Model?.ProjectSettings is not
                {
                    WorkspaceType: WorkspaceType.SesamCoreULS,
                    CodeCheckWithSesamCore: true
                } projectSettings)
            {
                LogAndThrowException(
                    "Sesam Core fixed ULS postprocessing requires a Sesam Core ULS workspace.",
                    loadcase.InitialWorkingDirectory, Application);
            }

            if (!AppVersionExists(Application, MinimumVersionOfSesamCoreForFixedUls, loadcase))
            {
                LogAndThrowException(Application + " 5.5.0 is needed.", loadcase.WorkingDirectory, Application, "");
            }

            SetJobStatus(loadcase, scope, "");
            // Must run before the directory is created and old output is deleted, because those
            // steps read the WorkingDirectory set here.
            SetWorkingDirectory(loadcase);

            FileUtils.EnsureDirectoryExists(loadcase.WorkingDirectory);
            // Removes stale .h5 and .ulsdam.zip files so that PostExecute does not package output
            // from an earlier run.
            DeletePreviouslyGeneratedOutputIfExists(loadcase);

            // The version and metadata files go to the initial working directory, and only the
            // first-permanent-load run writes them.
            if (!IsUlsRunWithSecondPermLoad)
            {
                WriteApplicationVersionUsedToDisk(loadcase, loadcase.InitialWorkingDirectory, ApplicationNameWithNumber);
                WriteMetaDataToDisk(loadcase, true, false, false);
            }

            // The file is copied into the initial working directory, not into the post-processing
            // subfolder chosen above.
            CopyDirectResultFileWhenRequired(loadcase);

            // The returned path is the processed journal selected by
            // NumberOfSesamCoreJnlFileToUse, and the JSON refers to it.
            var commandFile = CreateCommandFiles(loadcase);
            var jsonFilePath = CreateInputJson(loadcase, commandFile);
            if (!File.Exists(jsonFilePath))
            {
                LogAndThrowException("The required Sesam Core ULS input.json file was not created.",
                    loadcase.WorkingDirectory, Application);
            }

            var workingDir = FileUtils.GetValidatedPathUnderRoot(loadcase.WorkingDirectory, ".", true);
            // The arguments are stored on the load case rather than returned; this override does
            // not use the SesamCoreInput it receives.
            loadcase.Arguments = PrepareArgsForLocal(jsonFilePath, workingDir, loadcase.SesamCoreInput, loadcase);
        }
        catch (Exception e)
        {
            LogAndThrowException(e, loadcase.InitialWorkingDirectory, Application);
        }
    }

    /// <summary>
    /// Builds the uls frameCodeCheck command line from the quoted working directory and input JSON
    /// paths; the input context and load case parameters play no part.
    /// </summary>
    protected internal override string PrepareArgsForLocal(string jsonFilePath, string loadcaseDirectory,
        SesamCoreContext input, SesamWindLoadcase? loadcase = null)
    {
        return
            $"uls frameCodeCheck --working-directory \"{loadcaseDirectory}\" " +
            $" --input \"{jsonFilePath}\" --verbose --progress-reporting --log-to-console";
    }

    protected override void PostExecute(IScope scope, object context)
    {
        // The finally block resets WorkingDirectory even when zip creation throws, so the load
        // case leaves this task pointing at its initial directory.
        var loadcase = context as SesamWindLoadcase;
        try
        {
            scope.Status = "Completed processing in " + Application;
            scope.Update();
            if (loadcase == null)
            {
                return;
            }

            WriteApplicationVersionUsedEndDateTimeToDisk(loadcase.InitialWorkingDirectory, ApplicationNameWithNumber);
            var messages = new ConcurrentBag<string>();
            // Problems collected during zip creation are logged as errors rather than thrown.
            CreateUlsDamResultZip(loadcase, messages);
        }
        catch (Exception e)
        {
            Log.Error("PostExecute ", e);
            throw;
        }
        finally
        {
            if (loadcase != null)
            {
                loadcase.WorkingDirectory = loadcase.InitialWorkingDirectory;
            }
        }
    }

    /// <summary>
    ///     When the Sesam core task is executed all damage results for one specific response, wind direction and
    ///     one load conditions are zipped and stored in a file
    /// </summary>
    private void CreateUlsDamResultZip(SesamWindLoadcase loadcase, ConcurrentBag<string> messages)
    {
        Log.Info("Creating ULS result archive in Sesam Core folder: " + loadcase.WorkingDirectory);
        // Without a direct result input file, both factor lists are just [1]; otherwise they are
        // read from the combination's gravity and buoyancy factor entries.
        var loadFactorBuoyancyList = loadcase.RunWillNotUseDirectResultInputFile()
            ? [1d]
            : ModelFileAccess.GetListOfEntriesAsDouble(loadcase.Combination.LoadFactorBuoyancy, 1);
        var loadFactorGravityList =  loadcase.RunWillNotUseDirectResultInputFile()
            ? [1d]
            : ModelFileAccess.GetListOfEntriesAsDouble(loadcase.Combination.LoadFactorGravity, 1);
        // The first or last factor matches the first or last folder chosen in SetWorkingDirectory:
        // with a gravity list of [1.0, 1.1], a second-perm-load run passes 1.1 and a normal run
        // passes 1.0.
        UlsDam.CreateUlsDamZipFilesFromHdf5Output(loadcase.WorkingDirectory, loadcase.UniqueId,
            loadcase.Combination,
            NumberOfSesamCoreJnlFileToUse,
            IsUlsRunWithSecondPermLoad ? loadFactorGravityList.Last() : loadFactorGravityList.First(),
            IsUlsRunWithSecondPermLoad ? loadFactorBuoyancyList.Last() : loadFactorBuoyancyList.First(), ref messages);
        foreach (var m in messages)
        {
            Log.Error(m);
        }
    }

    private void ValidateInput(SesamWindLoadcase loadcase)
    {
        var projectSettings = loadcase.Model.ProjectSettings;
        if (!projectSettings.CodeCheckWithSesamCore || projectSettings.WorkspaceType != WorkspaceType.SesamCoreULS)
        {
            LogAndThrowException(
                "Sesam Core fixed ULS postprocessing requires a Sesam Core ULS workspace.",
                loadcase.InitialWorkingDirectory, Application);
        }

        if (!FrameworkInputFile.AreSesamCoreFilesOk(loadcase.ProjectDirectory,
                projectSettings.NumberOfAdditionalSesamCoreFiles, true, true, out var outMessage))
        {
            LogAndThrowException(outMessage, loadcase.InitialWorkingDirectory, Application);
        }

        var capacityModelFileToUse = projectSettings.SesamCoreCapacityModelFile;
        if (!string.IsNullOrWhiteSpace(capacityModelFileToUse) &&
            !File.Exists(FileUtils.GetValidatedPathUnderRoot(loadcase.ProjectDirectory, capacityModelFileToUse)))
        {
            LogAndThrowException(
                "The specified Sesam Core capacity model file does not exist: " + capacityModelFileToUse + ".",
                loadcase.InitialWorkingDirectory, Application);
        }
    }

    /// <summary>
    /// Item3 of each entry becomes the working directory; the list must not be empty, because First
    /// and Last throw on an empty sequence.
    /// </summary>
    private void SetWorkingDirectory(SesamWindLoadcase loadcase)
    {
        var listOfPostprocessingFolders =
            FindFolder.GetListOfPostProcessingSubFolders(loadcase.RunWillNotUseDirectResultInputFile(),
                loadcase.Combination.LoadFactorEnvironment, loadcase.Combination.LoadFactorGravity,
                loadcase.Combination.LoadFactorBuoyancy, loadcase.InitialWorkingDirectory,
                NumberOfSesamCoreJnlFileToUse);
        loadcase.WorkingDirectory = IsUlsRunWithSecondPermLoad
            ? listOfPostprocessingFolders.Last().Item3
            : listOfPostprocessingFolders.First().Item3;
    }

    /// <summary>
    /// Copies the combination's direct result file from the project directory into the initial
    /// working directory. It throws only when the file is in neither place, and if only the
    /// destination copy exists, that copy is used as it is.
    /// </summary>
    private static void CopyDirectResultFileWhenRequired(SesamWindLoadcase loadcase)
    {
        if (loadcase.RunWillNotUseDirectResultInputFile())
        {
            return;
        }

        var sourceResultInputFile = FileUtils.GetValidatedPathUnderRoot(loadcase.ProjectDirectory,
            loadcase.Combination.ResultInputFile);
        var destinationResultInputFile =
            FileUtils.GetValidatedPathUnderRoot(loadcase.InitialWorkingDirectory,
                loadcase.Combination.ResultInputFile);
        if (!File.Exists(sourceResultInputFile) && !File.Exists(destinationResultInputFile))
        {
            throw new FileNotFoundException(
                "The specified Direct Results file does not exist: " + loadcase.Combination.ResultInputFile + ".",
                loadcase.Combination.ResultInputFile);
        }

        if (!File.Exists(sourceResultInputFile))
        {
            return;
        }

        ExecutionFileHelper.CopyAndSetNormalAttributes(sourceResultInputFile,
            loadcase.InitialWorkingDirectory, destinationResultInputFile);
    }

    /// <summary>
    /// Makes up to 10 attempts to delete .h5 files from both working directories and .ulsdam.zip
    /// files from the current one. After each failure it lists the files again; after the tenth
    /// failure it gives up without throwing.
    /// </summary>
    internal static void DeletePreviouslyGeneratedOutputIfExists(SesamWindLoadcase loadcase)
    {
        Log.Debug(nameof(DeletePreviouslyGeneratedOutputIfExists));
        const int maxAttempts = 10;
        for (var i = 0; i < maxAttempts; i++)
        {
            try
            {
                var filesToDelete = new List<string>();
                filesToDelete.AddRange(Directory.GetFiles(loadcase.WorkingDirectory, "*.h5").ToList());
                filesToDelete.AddRange(Directory.GetFiles(loadcase.InitialWorkingDirectory, "*.h5").ToList());
                filesToDelete.AddRange(Directory.GetFiles(loadcase.WorkingDirectory, "*.ulsdam.zip").ToList());

                foreach (var file in filesToDelete)
                {
                    FileUtils.DeleteFileIfExists(file);
                }
            }
            catch (Exception e)
            {
                Log.Error(
                    $"{nameof(DeletePreviouslyGeneratedOutputIfExists)} failed, will do garbage collection and retry. Exception: {e} | {e.InnerException}");
                // Collecting garbage and running pending finalizers can release file handles held
                // by objects that were not disposed, and the one-second pause gives other
                // processes time before the retry.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Thread.Sleep(TimeSpan.FromSeconds(1));
                continue;
            }

            // Reached only when every delete succeeded, which ends the retries.
            break;
        }
    }

    /// <summary>
    /// Writes a processed copy of each SesamCore_const.jnl variant into the working directory: the
    /// base file plus NumberOfAdditionalSesamCoreFiles extras, so 2 additional files give indices
    /// 0, 1 and 2. Variables are replaced by a FrameworkTask that carries the same second-perm-load
    /// flag. Returns the copy at index NumberOfSesamCoreJnlFileToUse.
    /// </summary>
    private string CreateCommandFiles(SesamWindLoadcase loadcase)
    {
        var extraJnlFiles =
            Enumerable.Range(0, loadcase.Model.ProjectSettings.NumberOfAdditionalSesamCoreFiles + 1).Select(
                i => InputFileNameUtil.GenerateInputFileNameWithNumber("SesamCore_const.jnl", i)).ToArray();
        var frameworkTask = new FrameworkTask { IsUlsRunWithSecondPermLoad = IsUlsRunWithSecondPermLoad };
        foreach (var file in extraJnlFiles)
        {
            var sourceFile = FileUtils.GetValidatedPathUnderRoot(loadcase.ProjectDirectory, file);
            var destinationFile =
                FileUtils.GetValidatedPathUnderRoot(loadcase.WorkingDirectory, file);
            var jnlFile = File.ReadAllText(sourceFile);
            var updatedJnlFile = frameworkTask.ReplaceVariablesInFrameworkJnlFile(loadcase, jnlFile);
            File.WriteAllText(destinationFile, updatedJnlFile);
        }

        return FileUtils.GetValidatedPathUnderRoot(loadcase.WorkingDirectory,
            extraJnlFiles[NumberOfSesamCoreJnlFileToUse]);
    }

    /// <summary>
    /// Writes UlsInput as SesamCore_input.json in the working directory, with paths relative to
    /// that directory. An empty capacity model setting gives an empty UlsModelFile, and ModelFile,
    /// LoadFile and ResultsInterfaceFile are always written as empty strings.
    /// </summary>
    private static string CreateInputJson(SesamWindLoadcase loadcase, string commandFile)
    {
        var projectSettings = loadcase.Model.ProjectSettings;
        var ulsModelFile = string.IsNullOrWhiteSpace(projectSettings.SesamCoreCapacityModelFile)
            ? string.Empty
            : GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(FileUtils.GetValidatedPathUnderRoot(loadcase.ProjectDirectory, projectSettings.SesamCoreCapacityModelFile!),
                loadcase);
        var ulsInput = new UlsInput
        {
            UlsCommandFile = GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(commandFile, loadcase),
            UlsModelFile = ulsModelFile
        };
        File.WriteAllText(
            FileUtils.GetValidatedPathUnderRoot(loadcase.WorkingDirectory, "SesamCore_input.json", false),
            JsonConvert.SerializeObject(ulsInput, Formatting.Indented));

        return FileUtils.GetValidatedPathUnderRoot(loadcase.WorkingDirectory, "SesamCore_input.json");
    }

    /// <summary>
    /// Sets the JSON key names: no serializer settings are passed, so each property name is written
    /// exactly as declared.
    /// </summary>
    private sealed class UlsInput
    {
        public string UlsCommandFile { get; set; }
        public string UlsModelFile { get; set; }
        public string ModelFile { get; set; } = string.Empty;
        public string LoadFile { get; set; } = string.Empty;
        public string ResultsInterfaceFile { get; set; } = string.Empty;
    }

}
