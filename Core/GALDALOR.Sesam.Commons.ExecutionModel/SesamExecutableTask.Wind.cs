using GALDALOR.Sesam.Wind.ExecutionModel;
using MELVENIX.Sesam.Wind.Helpers.Core;
using MELVENIX.Sesam.Wind.Logger;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sesam.Commons.ExecutionModel;
using SesamWindFatigueResults;
using SesamWindFatigueResultsModel;
using WindResults = SesamWindFatigueResults.SesamWindFatigueResults;

namespace GALDALOR.Sesam.Commons.ExecutionModel;

/// <summary>
/// The helpers the wind analysis tasks (SesamExecutableTask of SesamWindLoadcase) share: failing a
/// step with a logged message, and the run record (ApplicationsUsed.xml) each step keeps in its load
/// case folder: the programs used with their start and end times, the model, the timing and the
/// selected steps of the run.
/// </summary>
public partial class SesamExecutableTask<TContext>
{
    private static readonly ISWiMLog WindLog = LoggerFactory.CreateLogger("SesamExecutableTask");

    private static readonly object RunRecordLock = new();

    /// <summary>Splice writes nothing to standard error, so its error stream is not read.</summary>
    public bool ApplicationHasNoStandardErrorStream { get; set; }

    /// <summary>The name a step reports itself under; the application by default.</summary>
    protected virtual string GetDisplayApplicationName() => Application ?? Name;

    /// <summary>
    /// Logs the failure of a step (with the folder, the program and where it failed) and stops the
    /// chain with it.
    /// </summary>
    protected internal static void LogAndThrowException(string message, string workingDirectory = null, string applicationName = null, string taskInformation = null)
    {
        var text = $"{applicationName}{(string.IsNullOrEmpty(taskInformation) ? "" : $" ({taskInformation})")}: {message}";
        WindLog.Error($"{text} Folder: {workingDirectory}");
        throw new ApplicationException(text);
    }

    protected internal static void LogAndThrowException(Exception exception, string workingDirectory = null, string applicationName = null, string taskInformation = null)
    {
        WindLog.Error($"{applicationName} {taskInformation} in {workingDirectory}", exception);
        throw new ApplicationException($"{applicationName}{(string.IsNullOrEmpty(taskInformation) ? "" : $" ({taskInformation})")}: {exception.Message}", exception);
    }

    /// <summary>Shows the running step on the load case (its job status) and on the scope.</summary>
    protected void SetJobStatus(SesamWindLoadcase lc, IScope scope = null, string message = null)
    {
        var status = string.IsNullOrEmpty(message) ? Name : message;
        if (lc?.Combination != null)
            lc.Combination.JobStatus = status;
        if (scope == null)
            return;
        scope.Status = status;
        scope.Update();
    }

    /// <summary>Fills in what a combination saved by an older version lacks before a step reads it.</summary>
    protected static void CheckUpdateInputData(SesamWindLoadcase lc) => SesamWindModel.ModelFileAccess.CheckAndUpdateSomeDlcVariables(lc.Combination);

    /// <summary>True when the application is installed in the given version (or a later one the lookup accepts).</summary>
    protected bool AppVersionExists(string application, string minimumVersion, SesamWindLoadcase lc)
        => ApplicationLocatorService.FindApplicationExecutable(application, minimumVersion, Platform, DefaultExecutableName) != null;

    protected void WriteApplicationVersionUsedToDisk(SesamWindLoadcase lc, string folder, params string[] applicationNames)
        => WriteApplicationVersionUsedToDisk(lc, folder, (IEnumerable<string>)applicationNames);

    /// <summary>Records the start of the named programs (the step's own name when none is given).</summary>
    protected void WriteApplicationVersionUsedToDisk(SesamWindLoadcase lc, string folder, IEnumerable<string> applicationNames)
    {
        var names = applicationNames?.Where(n => !string.IsNullOrEmpty(n)).ToList() ?? new List<string>();
        if (names.Count == 0)
            names.Add(GetDisplayApplicationName());
        UpdateRunRecord(folder, results =>
        {
            var applications = (results.ApplicationsUsed ?? Array.Empty<SesamWindFatigueResultsApplication>()).ToList();
            applications.AddRange(names.Select(name => new SesamWindFatigueResultsApplication
            {
                Name = name,
                Version = RequiredVersion,
                StartTime = DateTime.Now,
                CloudRun = lc?.IsCloudRun() ?? false
            }));
            results.ApplicationsUsed = applications.ToArray();
        });
    }

    protected static void WriteApplicationVersionUsedEndDateTimeToDisk(string folder, params string[] applicationNames)
        => WriteApplicationVersionUsedEndDateTimeToDisk(folder, (IEnumerable<string>)applicationNames);

    /// <summary>Records the end of the named programs' latest runs (of every unfinished one when none is named).</summary>
    protected static void WriteApplicationVersionUsedEndDateTimeToDisk(string folder, IEnumerable<string> applicationNames)
    {
        var names = applicationNames?.Where(n => !string.IsNullOrEmpty(n)).ToList() ?? new List<string>();
        UpdateRunRecord(folder, results =>
        {
            foreach (var application in results.ApplicationsUsed ?? Array.Empty<SesamWindFatigueResultsApplication>())
            {
                if (application.EndTime < application.StartTime && (names.Count == 0 || names.Contains(application.Name)))
                    application.EndTime = DateTime.Now;
            }
        });
    }

    /// <summary>Drops a program from the record, e.g. one that a combined step replaces by its parts.</summary>
    protected static void RemoveApplicationReference(SesamWindLoadcase lc, string applicationName)
        => UpdateRunRecord(lc.WorkingDirectory, results => results.ApplicationsUsed = results.ApplicationsUsed?.Where(a => a.Name != applicationName).ToArray());

    /// <summary>SesamCore runs the solver and the code check in one program: its entry carries the version asked for.</summary>
    protected void UpdateApplicationsUsedWithSesamCoreInformation(SesamWindLoadcase lc)
        => UpdateRunRecord(lc.WorkingDirectory, results =>
        {
            foreach (var application in results.ApplicationsUsed?.Where(a => a.Name == "SesamCore" || a.Name == "Sestra") ?? [])
                application.Version = RequiredVersion;
        });

    /// <summary>The kind of structure and workflow the run was made for, and whether it has wave and current data.</summary>
    protected static void WriteMetaDataToDisk(SesamWindLoadcase lc, bool includeIterationInformation, bool writeDataForMultiStartIteration = false, bool onlySubstitutingVariables = false, bool hasWaveData = true, bool hasCurrentData = true)
        => UpdateRunRecord(lc.WorkingDirectory, results =>
        {
            var information = results.AnalysisInformation ??= new SesamWindFatigueResultsAnalysisInformation();
            information.MetaData ??= new SesamWindFatigueResultsAnalysisInformationMetaData();
            (information.MetaData.HasWaveData, information.MetaData.HasCurrentData) = (hasWaveData, hasCurrentData);
            information.MetaData.ProjectSettings = new SesamWindFatigueResultsAnalysisInformationMetaDataProjectSettings
            {
                StructureType = lc.Model.ProjectSettings.StructureType.ToString(),
                WorkflowType = lc.Model.ProjectSettings.WorkflowType.ToString()
            };
        });

    /// <summary>The size of the model the run analyses (read by 141 for the results summary).</summary>
    protected static void WriteModelDataToDisk(SesamWindLoadcase lc, int numberOfNodes, int numberOfElements, int elementsBetweenSeaLevelAndMudLine, string numberOfWaveComponents)
        => UpdateRunRecord(lc.WorkingDirectory, results => (results.AnalysisInformation ??= new SesamWindFatigueResultsAnalysisInformation()).ModelData =
            new SesamWindFatigueResultsAnalysisInformationModelData
            {
                NumberOfNodes = numberOfNodes,
                NumberOfElements = numberOfElements,
                ElementsBetweenSeaLevelAndMudLine = elementsBetweenSeaLevelAndMudLine,
                NumberOfWaveComponents = numberOfWaveComponents
            });

    /// <summary>The time stepping of the run.</summary>
    protected static void WriteTimingToDisk(SesamWindLoadcase lc, double simulationLength, double timeStep, double timeIncrement, double outputTimeIncrement)
        => UpdateRunRecord(lc.WorkingDirectory, results =>
        {
            var information = results.AnalysisInformation ??= new SesamWindFatigueResultsAnalysisInformation();
            information.Timing = new SesamWindFatigueResultsAnalysisInformationTiming
            {
                SimulationLength = simulationLength,
                TimeStep = timeStep,
                TimeIncrement = timeIncrement,
                OutputTimeIncrement = outputTimeIncrement
            };
        });

    /// <summary>Which steps the run was asked to do.</summary>
    protected static void WriteSelectedAnalysisStepForTheRunToDisk(SesamWindLoadcase lc)
        => UpdateRunRecord(lc.WorkingDirectory, results =>
        {
            var information = results.AnalysisInformation ??= new SesamWindFatigueResultsAnalysisInformation();
            information.SelectedAnalysisStepsForTheRun = new SesamWindFatigueResultsAnalysisInformationSelectedAnalysisStepsForTheRun
            {
                RunWajac = lc.RunWajac,
                RunMerger = lc.RunMerger,
                RunSestra = lc.RunSestra,
                RunPostProcessing = lc.RunPostProcessing
            };
        });

    /// <summary>A new run starts a new record.</summary>
    protected static void DeleteXmlFileStoringExecutionInformation(SesamWindLoadcase lc)
    {
        var file = Path.Combine(lc.WorkingDirectory, Operations.ApplicationsUsedFileName);
        if (File.Exists(file))
            File.Delete(file);
    }

    /// <summary>
    /// The time window a step covers: from the combination's offset time over the simulation length,
    /// in output time increments (for reconstruction in the project's time steps).
    /// </summary>
    protected static (double startTime, double endTime, double timeStep, int numberOfLoadCases) GetTimingParameters(SesamWindLoadcase lc, bool forReconstruction = false)
    {
        var settings = lc.Model.ProjectSettings;
        var startTime = lc.GetFirstPointInTimeForWaveSimulation();
        var endTime = startTime + lc.GetSimulationLength();
        var timeStep = forReconstruction ? settings.TimeStep : settings.OutputPostProcessingTimeIncrement;
        var numberOfLoadCases = timeStep > 0 ? (int)Math.Round((endTime - startTime) / timeStep) + 1 : 1;
        return (startTime, endTime, timeStep, numberOfLoadCases);
    }

    private static void UpdateRunRecord(string folder, Action<WindResults> update)
    {
        if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            return;
        var file = Path.Combine(folder, Operations.ApplicationsUsedFileName);
        lock (RunRecordLock)
        {
            var results = (File.Exists(file) ? XmlSerialization<WindResults>.Deserialize(file) : null) ?? new WindResults();
            update(results);
            XmlSerialization<WindResults>.Serialize(results, file);
        }
    }
}
