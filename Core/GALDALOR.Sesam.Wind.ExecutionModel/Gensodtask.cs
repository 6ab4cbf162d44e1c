/*
 * Prepares and finishes a run of the external Gensod step for one load case; the run itself is
 * left to the base task. Before the run it copies the structure file into the working directory
 * and copies gensod.inp there from the project directory. It also deletes any soil.10 left from an
 * earlier run, updates the combination's job status, and records the application version and the
 * selected analysis step. After the run it sets the status again and records the end time. Any
 * failure while preparing files is passed to LogAndThrowException.
 */
using System.Reflection;

using GALDALOR.Sesam.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;

using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace GALDALOR.Sesam.Wind.ExecutionModel;
public class GensodTask: SesamExecutableTask<SesamWindLoadcase>
{
    /// <summary>
    /// The logger is named after the declaring type, which is found through reflection rather than
    /// a string.
    /// </summary>
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

    /// <summary>
    /// Gensod output file; it is deleted before every run so that a file from an earlier run cannot
    /// be taken for new output.
    /// </summary>
    public const string GensodOutputFile = "soil.10";

    /// <summary>
    /// Used only in the job status text, so the status shows "Gensod" even though Application is
    /// "Splice".
    /// </summary>
    private string? ApplicationDisplay { get; set; }

    public GensodTask()
    {
        Application = "Splice";
        ApplicationDisplay = "Gensod";
        DefaultExecutableName = "gensod";
        ExpectedReturnCode = 0;
        // A return code other than ExpectedReturnCode (0) counts as a failed run.
        Name = "Run Gensod";
    }

    protected override void PreExecute(IScope scope, object context)
    {
        // The file preparation runs first, so the status and version files are written only after
        // the inputs are in place.
        PreExecute(context, DefaultExecutableName!);

        var lc = ExecutionFileHelper.GetLc(context);
        SetJobStatus(lc);

        CheckUpdateInputData(lc);

        WriteApplicationVersionUsedToDisk(lc, lc.WorkingDirectory, "Gensod", null);

        WriteSelectedAnalysisStepForTheRunToDisk(lc);
    }

    /// <summary>
    /// Anything thrown inside the try, including from the first LogAndThrowException call, ends up
    /// in the catch and is reported again with the working directory and application name.
    /// </summary>
    public void PreExecute(object context, string application)
    {
        if (Log.IsDebugEnabled)
            Log.Debug("PreExecute");
        var lc = ExecutionFileHelper.GetLc(context);
        try
        {
            // A false result from the copy is a failure; "null" is put in the message when the
            // working directory is missing.
            if (!ExecutionFileHelper.CopyStructureFileToWaveWindCombinationDirectory(lc, true))
                LogAndThrowException(
                    "Unable to copy structure file to " + (lc.WorkingDirectory ?? "null"),
                    lc.WorkingDirectory, DefaultExecutableName ?? Application, nameof(PreExecute));
            CopyGensodInpFromProjectFolderToCombinationFolder(lc, application);
            DeletePreviouslyGeneratedOutputIfExists(lc.WorkingDirectory, application);
        }
        catch (Exception e)
        {
            LogAndThrowException(e, lc?.WorkingDirectory, application, nameof(PreExecute));
        }
    }

    protected override void PostExecute(IScope scope, object context)
    {
        var lc = ExecutionFileHelper.GetLc(context);
        SetJobStatus(lc);

        WriteApplicationVersionUsedEndDateTimeToDisk(lc.WorkingDirectory, "Gensod");
    }

    private void SetJobStatus(SesamWindLoadcase lc)
    {
        try
        {
            if (lc.Combination != null)
            {
                lc.Combination.JobStatus = "Processing in " + ApplicationDisplay;
            }
        }
        catch
        {
            //Do not propgate exception caused by not being able to update status. 
        }
    }

    internal static void CopyGensodInpFromProjectFolderToCombinationFolder(SesamWindLoadcase lc,
        string application = "")
    {
        try
        {
            var gensodInputFile = FileUtils.GetValidatedPathUnderRoot(lc.ProjectDirectory, "gensod.inp");
            if (!File.Exists(gensodInputFile))
                LogAndThrowException("Gensod input file " + gensodInputFile + " does not exist", lc?.WorkingDirectory,
                    application, nameof(CopyGensodInpFromProjectFolderToCombinationFolder));
            var outputGensodInputFile = FileUtils.GetValidatedPathUnderRoot(lc.WorkingDirectory, "gensod.inp");
            // The target's attributes are reset before the overwrite so a read-only copy from an
            // earlier run does not block File.Copy. They are reset again afterwards because the
            // copy takes on the source file's attributes.
            ExecutionFileHelper.SetFileAttributeToNormal(outputGensodInputFile);
            File.Copy(gensodInputFile, outputGensodInputFile, true);
            ExecutionFileHelper.SetFileAttributeToNormal(outputGensodInputFile);
        }
        catch (Exception e)
        {
            LogAndThrowException(e, lc?.WorkingDirectory, application, nameof(CopyGensodInpFromProjectFolderToCombinationFolder));
        }
    }

    internal static void DeletePreviouslyGeneratedOutputIfExists(string workingDirectory, string application)
    {
        if (Log.IsDebugEnabled)
            Log.Debug("DeletePreviouslyGeneratedOutputIfExists");

        try
        {
            FileUtils.DeleteFileIfExists(FileUtils.GetValidatedPathUnderRoot(workingDirectory, GensodOutputFile));
        }
        catch (Exception e)
        {
            LogAndThrowException(e, workingDirectory, application);
        }
    }
}
