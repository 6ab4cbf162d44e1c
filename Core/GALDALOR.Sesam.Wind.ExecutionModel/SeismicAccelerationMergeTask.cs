/*
 * Merges prescribed seismic acceleration and/or displacement data into the load data of one load
 * case. PreExecute only sets the status and checks input. ExecuteTask returns early unless a
 * seismic mode is enabled and a seismic file is given. Otherwise it resolves and checks the files,
 * unpacks zipped ones, and collects the nodes with relevant boundary conditions. When needed, it
 * checks that seismic data does not hit interface displacement nodes. It then builds a
 * SeismicDataConfiguration and runs either SeismicMerger (one L-file) or SeismicDataGenerator
 * (multiple loads files). Every error is reported through LogAndThrowException under the name
 * "Seismic Merge".
 */
using GALDALOR.Sesam.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using MELVENIX.Sesam.Wind.Common;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Wind.Helpers;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.FEMFile;
using MELVENIX.Sesam.Wind.InputCreator.Sestra.Seismic;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.NewDataMerger;
using MELVENIX.Sesam.Wind.NewDataMerger.Seismic;
using MELVENIX.Sesam.Wind.NewDataMerger.Validation;
using MELVENIX.Sesam.Wind.NewDataMerger.Wind;

using OBBEBEX.One.TaskExecution.ExecutionModel;

using Newtonsoft.Json;

using FormattableString = System.FormattableString;


namespace GALDALOR.Sesam.Wind.ExecutionModel;


/// <summary>
/// The seismic acceleration merge task.
/// </summary>
public class SeismicAccelerationMergeTask : SesamExecutableTask<SesamWindLoadcase>
{
    /// <summary>
    /// Name passed to the unzip helper for an unpacked acceleration file, before it is renamed to
    /// the zip entry's name.
    /// </summary>
    private const string UnpackedSeismicAccelerationFile = "unpacked.quakeAcc";

    private const string UnpackedSeismicDisplacementFile = "unpacked.quakeDisp";

    /// <summary>
    /// The logger.
    /// </summary>
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger("SeismicLoadsTask");

    /// <summary>
    /// Used as the application name in every error report and in the version and end-time records
    /// of this task.
    /// </summary>
    private const string ExplicitlyGivenApplicationName = "Seismic Merge";

    /// <summary>
    /// Initializes a new instance of the <see cref="SeismicAccelerationMergeTask"/> class.
    /// </summary>
    public SeismicAccelerationMergeTask()
    {
        Name = "Merge seismic data";
    }

    protected override void PreExecute(IScope scope, object context)
    {
        var lc = ExecutionFileHelper.GetLc(context);

        SetJobStatus(lc, scope);

        CheckUpdateInputData(lc);
    }

    /// <summary>
    /// Unlike the Gensod task, this status update is not wrapped in a try, so a failure while
    /// setting the status propagates.
    /// </summary>
    private static void SetJobStatus(SesamWindLoadcase lc, IScope scope)
    {
        // if not called from SWiM
        if (lc.Combination != null)
        {
            scope.Status = "Processing in SeismicMerge";
            lc.Combination.JobStatus = "Processing in SeismicMerge";
        }
    }

    protected override void ExecuteTask(IScope scope, SesamWindLoadcase lc)
    {
        // The version and analysis step are recorded before the early returns below, so they are
        // written even when there is no seismic work.
        WriteApplicationVersionUsedToDisk(lc, lc.WorkingDirectory, ExplicitlyGivenApplicationName);

        WriteSelectedAnalysisStepForTheRunToDisk(lc);


        // Without any of the three seismic modes there is nothing to merge, and the task ends
        // without error.
        if (!lc.Model!.ProjectSettings.UseSameSeismicTypeForAllPrescribedNodes &&
            !lc.Model.ProjectSettings.UseDifferentSeismicTypePerPrescribedNode &&
            !lc.Model.ProjectSettings.UseSeismicApplicationPerZLevel)
        {
            return;
        }

        // When CheckThatAccelerationsShallBeUsed is false, the acceleration file is ignored even
        // if one is set, and only displacements can be merged.
        var seismicAccFile = CheckThatAccelerationsShallBeUsed(lc)
            ? lc.Combination!.SeismicAccelerationInputFile
            : null;

        // A seismic mode with no acceleration file (or an ignored one) and no displacement file
        // also ends quietly.
        if (string.IsNullOrEmpty(seismicAccFile) && string.IsNullOrEmpty(lc.Combination?.SeismicDisplacementInputFile))
            return;

        // In the same-type-for-all-nodes mode, only one kind of seismic input may be given.
        if (lc.Model.ProjectSettings.UseSameSeismicTypeForAllPrescribedNodes &&
            !string.IsNullOrEmpty(seismicAccFile) &&
            !string.IsNullOrEmpty(lc.Combination?.SeismicDisplacementInputFile))
        {
            LogAndThrowException(
                "Cannot use both seismic accelerations and seismic displacements when the same values are to be used for all nodes.",
                lc.WorkingDirectory,
                ExplicitlyGivenApplicationName);
        }

        // Both names are resolved under the project directory, and a null path stands for "not
        // used".
        var seismicAccelerationFilePath = string.IsNullOrEmpty(seismicAccFile)
            ? null
            : FileUtils.GetValidatedPathUnderRoot(lc.ProjectDirectory, seismicAccFile);
        var seismicDisplacementFilePath = string.IsNullOrEmpty(lc.Combination!.SeismicDisplacementInputFile)
            ? null
            : FileUtils.GetValidatedPathUnderRoot(lc.ProjectDirectory, lc.Combination!.SeismicDisplacementInputFile);


        if (!string.IsNullOrEmpty(seismicAccFile))
            CheckThatFileExist(seismicAccelerationFilePath, lc.WorkingDirectory, ExplicitlyGivenApplicationName, "Accelerations");

        if (!string.IsNullOrEmpty(lc.Combination!.SeismicDisplacementInputFile))
            CheckThatFileExist(seismicDisplacementFilePath, lc.WorkingDirectory, ExplicitlyGivenApplicationName, "Displacements");

        // Zip files are replaced by the extracted file; any other path comes back unchanged.
        if (!string.IsNullOrEmpty(seismicAccFile))
            seismicAccelerationFilePath = UnzipSeismicFileIfTheFileIsZipped(lc, seismicAccelerationFilePath, UnpackedSeismicAccelerationFile, true);

        if (!string.IsNullOrEmpty(seismicDisplacementFilePath))
            seismicDisplacementFilePath = UnzipSeismicFileIfTheFileIsZipped(lc, seismicDisplacementFilePath, UnpackedSeismicDisplacementFile, false);


        // The seismic loads are applied to these nodes, read from the structure file; a null or
        // empty result is an error.
        var nodeIdsWithBoundaryConditions = Nodes.GetIdsOfNodesWithRelevantBoundaryConditions(lc.StructureFilePath);

        if (nodeIdsWithBoundaryConditions == null || !nodeIdsWithBoundaryConditions.Any())
        {
            LogAndThrowException("There are no nodes with relevant boundary conditions.",
                lc.WorkingDirectory,
                ExplicitlyGivenApplicationName);
        }

        // The overlap check against interface displacement nodes runs only when the analysis is
        // displacement controlled, the merger runs, and the per-node seismic mode is on.
        if (lc.Model.ProjectSettings.DisplacementControlledAnalysis &&
            lc.RunMerger &&
            lc.Model.ProjectSettings.UseDifferentSeismicTypePerPrescribedNode)
        {
            CheckThatSeismicDataIsNotAppliedToDisplacementNodes(lc, seismicAccelerationFilePath, seismicDisplacementFilePath);
        }

        // It stays empty in multiple-loads-files mode, where no single L-file is updated.
        var loadFilePath = string.Empty;

        if (!lc.UseMultipleLoadsFiles)
        {
            // Finds the wave loads L-file that belongs to the wind merge FEM file number in the
            // working directory.
            var loadFileName = FileNames.FindWaveLoadsFile(lc.StructureFilePath, lc.WindMergeData.FemFileNumber, lc.WorkingDirectory, false);

            if (string.IsNullOrEmpty(loadFileName))
            {
                LogAndThrowException("The L-file  does not exist.", lc.WorkingDirectory, ExplicitlyGivenApplicationName);
            }

            loadFilePath = Path.Combine(lc.WorkingDirectory, loadFileName);
        }

        // Only the prefix part (Item1) of the Wajac S-file name split is kept for the
        // configuration.
        var wajacResultsPrefix = FileNames.GetSesamFilePrefixAndNumber(
            ExecutionFileHelper.FindWajacOutputSFile(lc.StructureFileName, lc.WorkingDirectory, false), FileSymbol.S, ".FEM").Item1;

        var seismicDataConfiguration = new SeismicDataConfiguration
        {
            LoadCaseProjectDirectory = lc.ProjectDirectory,
            SeismicAccelerationDataFile = seismicAccelerationFilePath,
            SeismicDisplacementDataFile = seismicDisplacementFilePath,
            InternalNodeNumbersToApplySeismicLoadsTo = nodeIdsWithBoundaryConditions,
            Increment = lc.SeismicAccelerationMergeData.TimeIncrement,
            LFileToUpdate = loadFilePath,
            LoadCaseWorkingDirectory = lc.WorkingDirectory,
            WindMergeInternalNumberOfNodeWhereWindForcesShallBeApplied = lc.WindMergeData.InterfaceNodeInternalNodeNumber,
            WindMergeFilePrefix = lc.WindMergeData.FilePrefix,
            StructureFilePath = lc.StructureFilePath,
            WindMergeFemFileNumber = lc.WindMergeData.FemFileNumber,
            NodeIdsInWindFile = lc.Model.ProjectSettings.UseWindMultipleLoadPoints,
            NodeIdsInSeismicFile = lc.Model.ProjectSettings.UseDifferentSeismicTypePerPrescribedNode,
            ZLevelsInInSeismicFile = lc.Model.ProjectSettings.UseSeismicApplicationPerZLevel,
            SimulationLength = lc.WajacContext.SeastateSimlength,
            IsSuperelementConversion = lc.RunConversionToBHawC,
            WajacResultsPrefix = wajacResultsPrefix
        };

        Log.Info(FormattableString.Invariant($"Starting Seismic Loads Generation - WorkingDirectory: {seismicDataConfiguration.LoadCaseWorkingDirectory}"));

        SeismicOperatorBase seismicLoadCalculator;

        // A single L-file is updated in place by SeismicMerger; otherwise SeismicDataGenerator
        // produces the data for multiple loads files. Both take the same configuration.
        if (!lc.UseMultipleLoadsFiles)
        {
            seismicLoadCalculator = new SeismicMerger(seismicDataConfiguration);
        }
        else
        {
            seismicLoadCalculator = new SeismicDataGenerator(seismicDataConfiguration);
        }

        // Execute reports failure through the returned tuple rather than by throwing, so the error
        // text is passed on here.
        var (success, error) = seismicLoadCalculator.Execute();

        if (!success)
        {
            LogAndThrowException(error, lc.WorkingDirectory, ExplicitlyGivenApplicationName);
        }

        scope.Progress = 1;
        scope.Status = "Seismic Merge completed";
        scope.Update();

        // The end time is recorded only after a successful merge.
        WriteApplicationVersionUsedEndDateTimeToDisk(lc.WorkingDirectory, ExplicitlyGivenApplicationName);
    }

    /// <summary>
    /// Only a ".zip" extension, compared case-insensitively, triggers unpacking. After unpacking,
    /// the extracted file is copied to the zip entry's own name in the same directory, and the
    /// temporary unpacked file is deleted. For example, an entry "site.quakeAcc" unpacked as
    /// ".../unpacked.quakeAcc" ends up as ".../site.quakeAcc", and that path is returned.
    /// </summary>
    private static string UnzipSeismicFileIfTheFileIsZipped(SesamWindLoadcase lc, string? interfaceFilePath, string unpackedFileName, bool isAcceleration)
    {
        // if the interface file is a zip-file, unpack it and use the unpacked file
        if (Path.GetExtension(interfaceFilePath)?.ToLowerInvariant() == ".zip")
        {
            string? file = null;
            try
            {
                // The helper returns the unpacked file's path and sets file, through ref, to the
                // entry's name; an empty name means the archive had nothing to use.
                interfaceFilePath = MELVENIX.Sesam.Wind.NewDataMerger.Helpers.UnzipIfTheFileIsZippedAndCopyItToTheWorkingFolder(
                    lc.WorkingDirectory,
                    interfaceFilePath!,
                    unpackedFileName,
                    ref file);
                if (string.IsNullOrEmpty(file))
                {
                    throw new WindDataException("The zip-file is empty");
                }
            }
            catch (Exception exception)
            {
                // Only an exception of exactly type WindDataException is reported by message
                // alone; any other type, subclasses included, is reported with its full ToString
                // text.
                LogAndThrowException(exception.GetType() != typeof(WindDataException) ? exception.ToString() : exception.Message, lc.WorkingDirectory, ExplicitlyGivenApplicationName);
            }

            if (isAcceleration)
            {
                // The extension check is case-sensitive, so an entry named "x.QUAKEACC" is
                // rejected.
                if (Path.GetExtension(file) != ".quakeAcc")
                {
                    LogAndThrowException("The zip-file must contain a Seismic acceleration file with extension .quakeAcc", lc.WorkingDirectory, ExplicitlyGivenApplicationName);
                }
            }
            else
            {
                if (Path.GetExtension(file) != ".quakeDisp")
                {
                    LogAndThrowException("The zip-file must contain a Seismic displacement file with extension .quakeDisp", lc.WorkingDirectory, ExplicitlyGivenApplicationName);
                }
            }


            // copy to workingdir
            // ReSharper disable once AssignNullToNotNullAttribute
            var inputFile = Path.Combine(Path.GetDirectoryName(interfaceFilePath), file);
            File.Copy(interfaceFilePath!, inputFile, true);

            TryDelete.File(interfaceFilePath);

            interfaceFilePath = inputFile;
        }

        return interfaceFilePath!;
    }

    /// <summary>
    /// Checks that seismic data is not applied to nodes in the interface displacement file when displacement controlled analysis.
    /// </summary>
    /// <param name="lc">The loadcase.</param>
    /// <param name="seismicAccFilePath">The seismic acceleration file path.</param>
    /// <param name="seismicDisplacementFilePath">The resolved, unpacked seismic displacement file path.</param>
    private static void CheckThatSeismicDataIsNotAppliedToDisplacementNodes(SesamWindLoadcase lc, string? seismicAccFilePath, string? seismicDisplacementFilePath)
    {
        // get the nodeids
        var windInterfaceNodeInternalNumber = lc.WindMergeData.InterfaceNodeInternalNodeNumber;
        var useWindMultipleLoadPoints = lc.Model!.ProjectSettings.UseWindMultipleLoadPoints;
        // The interface displacement file is the source of the node ids that seismic data must not
        // be applied to.
        var interfaceDisplacementFilePath = lc.Combination!.InterfaceDisplacementFile;
        if (!string.IsNullOrEmpty(interfaceDisplacementFilePath))
        {
            if (Path.GetExtension(interfaceDisplacementFilePath)?.ToLowerInvariant() == ".zip")
            {
                // An already unpacked interface file in the working directory is reused instead of
                // unzipping the archive again.
                var interfaceUnpackedFilePath = Path.Combine(lc.WorkingDirectory, "upacked.interface");
                if (!File.Exists(interfaceUnpackedFilePath))
                {
                    // Unpack the interface zip file and sets the path to the unpacked file
                    interfaceDisplacementFilePath = WindMergeTask.UnzipInterfaceFileIfTheFileIsZipped(lc, interfaceDisplacementFilePath);
                }
                else
                {
                    interfaceDisplacementFilePath = interfaceUnpackedFilePath;
                }
            }
        }

        var useDifferentSeismicTypePerPrescribedNode = lc.Model.ProjectSettings.UseDifferentSeismicTypePerPrescribedNode;

        var errors = new List<LoadsValidationError>();
        // Only the node ids (the dictionary keys) of the grouped interface displacement cards are
        // kept; reading problems are added to the shared errors list.
        var nodeIdsInInterfaceDisplacement = WindDataReader.ReadAndGroupCardsByNodeId(
            windInterfaceNodeInternalNumber,
            1,
            interfaceDisplacementFilePath!,
            useWindMultipleLoadPoints,
            true,
            errors).Keys.ToList();

        var seismicDataConfiguration = new SeismicDataConfiguration
        {
            StructureFilePath = null, // the structure file is not used in this case, the seismic data is read from the seismic acceleration and displacement files only
            SeismicAccelerationDataFile = seismicAccFilePath,
            SeismicDisplacementDataFile = seismicDisplacementFilePath,
            NodeIdsInSeismicFile = useDifferentSeismicTypePerPrescribedNode,
            ZLevelsInInSeismicFile = false// we can't use z-levels for this check as we have no structure file and no way to get the coordinates of the nodes, so we can only check if the seismic data is applied to the same nodes as in the wind interface displacement file.
        };
        // Each seismic file is read only if its path is given. The first flag is true for the
        // acceleration read and false for the displacement read, and both add to the same errors
        // list.
        var accelerations = !string.IsNullOrEmpty(seismicAccFilePath)
            ? SeismicDataReader.ReadAndGroupCardsByNodeOrZLevelId(seismicDataConfiguration, true, false, errors)
            : null;
        var displacements = !string.IsNullOrEmpty(seismicDisplacementFilePath)
            ? SeismicDataReader.ReadAndGroupCardsByNodeOrZLevelId(seismicDataConfiguration, false, false, errors)
            : null;

        // All reading errors from the three files are combined into one message before any overlap
        // is checked.
        if (errors.Any())
        {
            LogAndThrowException(LoadsValidationError.CreateErrorMessage(errors), lc.WorkingDirectory, ExplicitlyGivenApplicationName);
        }

        // The first interface node found in the acceleration or displacement data stops the check;
        // the message wording depends on whether multiple wind load points are used.
        foreach (var nodeId in nodeIdsInInterfaceDisplacement)
        {
            if (accelerations != null && accelerations.ContainsKey(nodeId))
            {
                LogAndThrowException(useWindMultipleLoadPoints
                    ? "Seismic accelerations cannot be applied to the same nodes as specified in the Interface Displacement file."
                    : "Seismic accelerations cannot be applied to the same node as specified for Interface Displacement.", lc.WorkingDirectory, ExplicitlyGivenApplicationName);
            }

            if (displacements != null && displacements.ContainsKey(nodeId))
            {
                LogAndThrowException(useWindMultipleLoadPoints
                    ? "Seismic displacements cannot be applied to the same nodes as specified in the Interface Displacement file."
                    : "Seismic displacements cannot be applied to the same node as specified for Interface Displacement.", lc.WorkingDirectory, ExplicitlyGivenApplicationName);
            }
        }
    }

    private static void CheckThatFileExist(string? seismicFilePath, string workingDirectory, string application, string fileTypeText)
    {
        // File.Exists returns false for a null path, so a null path also leads to the error.
        if (File.Exists(seismicFilePath))
            return;

        LogAndThrowException(FormattableString.Invariant($"The Prescribed Seismic {fileTypeText} file \"{seismicFilePath}\" does not exist."), workingDirectory, application);
    }

    /// <summary>
    /// The result is false only for a quasi-static analysis converted to BHawC or to no format. For
    /// example, quasi-static with BHawC gives false, and the acceleration file is ignored. A
    /// non-quasi-static analysis always gives true.
    /// </summary>
    private static bool CheckThatAccelerationsShallBeUsed(SesamWindLoadcase loadCase)
    {
        // for non quasistatic analysis, we always use accelerations as we don't have displacement responses.
        return !loadCase.DoQuasiStaticAnalysis() ||
               (loadCase.ConvertFormat != SuperelementFormatType.BHawC && loadCase.ConvertFormat != SuperelementFormatType.None);
    }
}
