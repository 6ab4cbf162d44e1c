/*
 * Groups runs and analysis concepts into one workflow. GenerateRuns creates one Run per selected
 * design load case table inside a "Runs" folder, creating the folder if needed. Execution builds a
 * composite command from those runs, and CanExecute requires at least one run with every run
 * executable. Execute first waits for pending change notifications, then hands the activity to an
 * injected execution strategy when one exists, else to the base class. Telemetry is logged once
 * per generated run and once per run at each ExecuteAsync.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.SesamX.SesamWorkflows.Enums;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;
using OBBEBEX.Sigma.ConceptCore.ConceptModel;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.HydroD.Analysis;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts;

/// <summary>
/// A sequential aggregation of runs comprising a single workflow.
/// </summary>
[ExcludeInheritedConceptActions]
[ValidConceptChildTypes(typeof(PythonScript), typeof(CustomAnalysis),  typeof(UlsCheck), typeof(FlsCheck), typeof(StructuralAnalysis), typeof(RunsFolder), typeof(WasimSolveAnalysis))]
[AllowSubFolder]
[ExecutionRequiresLicence("WIND")]
public class Workflow : SequentialActivity, IWorkflowConcept
{
    static Workflow()
    {
        // GenerateRuns is offered only when at least one design load case table is selected.
        ConceptAction.Register<Workflow>(
            LocalizationKeys.GenerateRuns,
            x => x.GenerateRuns(),
            x => x.DlcTables.Any(),
            false,
            null,
            false);

        ConceptAction.Register<Workflow>(
            LocalizationKeys.ExecuteRuns,
            x => x.ExecuteAsync(),
            x => x.CanExecute(),
            false,
            null,
            false);
    }
    
    /// <summary>
    /// Filled by property injection from the service container; ExecutionStrategy stays null when
    /// there is no current container or nothing is injected.
    /// </summary>
    private readonly ExecutionStrategyHolder executionStrategyHolder;
    private ReferentialList<DesignLoadCasesTable> dlcTables;
    private ExecutionOption executionOption;
    private int maxProcesses = 4;

    /// <summary>
    /// Initiates a new instance of the <see cref="Workflow"/> class.
    /// </summary>
    public Workflow()
    {
        executionStrategyHolder = new();
        // Both constructors inject the same way, so a workflow made by either gets the strategy.
        SesamWorkflowsServiceContainer.Current?.InjectProperties(executionStrategyHolder);
    }

    /// <summary>
    /// Initiates a new instance of the <see cref="Workflow"/> class.
    /// </summary>
    /// <param name="parent">The parent composite activity.</param>
    /// <param name="name">The name of this workflow activity.</param>
    public Workflow(CompositeConcept parent, string name) : base(parent, name)
    {
        executionStrategyHolder = new();
        SesamWorkflowsServiceContainer.Current?.InjectProperties(executionStrategyHolder);
    }
    
    /// <summary>
    /// The datasource for the design load cases table.
    /// </summary>
    public IEnumerable<Reference<DesignLoadCasesTable>> DataSources => this.GetWorkspace().FindAll<DesignLoadCasesTable>().Select(p => new Reference<DesignLoadCasesTable>(p)).ToList();

    /// <summary>
    /// The design load case tables to generate runs for.
    /// </summary>
    [DataMember]
    [MultipleSelection]
    [ItemsSourceProperty(nameof(DataSources))]
    [Scriptable(true)]
    [NotEmptyList]
    public ReferentialList<DesignLoadCasesTable> DlcTables
    {
        get
        {
            // Created lazily, and all entries are resolved on every read.
            dlcTables ??= new(this, nameof(DlcTables));
            dlcTables.ResolveAll();
            return dlcTables;
        }
        set => dlcTables = value;
    }

    /// <inheritdoc />
    public override void OnReferenceStateChanged(WorkspaceObject source)
    {
        // Only table changes matter here; a detached table is removed from the selection by
        // matching Id.
        if(source is not DesignLoadCasesTable dlcTable) return;

        if (dlcTable.IsDetached())
        {
            DlcTables.RemoveWhere(s => s.Id == dlcTable.Id);
        }
    }
    
    /// <inheritdoc />
    public override bool Execute()
    {
        // Blocks with no timeout until pending change-notification updates finish before execution
        // starts.
        GetChangeNotificationService().WaitOnUpdate(Timeout.Infinite);
        // Uses the strategy's RunActivity result when a strategy is present; otherwise falls back
        // to base.Execute.
        return executionStrategyHolder.ExecutionStrategy?.RunActivity(ExecuteAsync()) ?? base.Execute();
    }

    /// <inheritdoc/>
    public override IActivity ExecuteAsync()
    {
        LogWorkflowExecution();
        return base.ExecuteAsync();
    }

    /// <summary>
    /// Logs the workflow execution with telemetry service.
    /// </summary>
    private void LogWorkflowExecution()
    {
        var runs = GetRuns();
        var conceptNames = GetExecutableConcepts().Select(d => d.GetType().Name).ToList();

        foreach (var run in runs)
        {
            // A table reference with no value counts as -1 cases; with no runs, nothing is logged.
            var dlcCount = run.DesignLoadCasesTable!.Value?.DesignLoadCases.Count ?? -1;
            var mode = UseParallel ? "Parallel" : "Sequential";

            TelemetryLogger.LogWorkflowRunExecuted(mode, dlcCount, conceptNames);
        }
    }

    /// <inheritdoc/>
    public IEnumerable<IRelationalObject> GetExecutableConcepts()
    {
        // Keeps only children that implement IWorkflowChildConcept and are checked in the
        // workflow.
        var executableConcepts = GetChildren()
            .Where(p => p is IWorkflowChildConcept { IsCheckedInWorkflow: true })
            .ToList();
        return executableConcepts;

    }

    /// <inheritdoc/>
    public override bool IsParallel() => UseParallel;

    /// <inheritdoc/>
    public override IExecutableCommand? GetCommand()
    {
        var runs = GetRuns();
        var commands = new List<IExecutableCommand>();
        foreach (var runActivity in runs)
        {
            commands.Add(runActivity.GetCommand()!);
        }
        // Holds one command per run in folder order, marked to run sequentially and fetch input;
        // no runs gives an empty composite.
        return new CompositeExecutableCommand([.. commands]){RunSequentially = true, FetchInput = true};
    }

    /// <inheritdoc/>
    public override bool CanExecute()
    {
        var runs = GetRuns();
        // A workflow with no runs cannot execute, even though All would be true on an empty set.
        if (!runs.Any()) return false;
        
        return runs.All(p => p.CanExecute());
    }
    
    /// <summary>
    /// Generates a run for each selected design load case table.
    /// </summary>
    public List<Run> GenerateRuns()
    {
        using var tracking = BeginInvokeMethodUndoScope();
        // The undo scope and transaction are completed only after every run is created; if an
        // exception is thrown first, they are disposed without completion.
        using var transaction = BeginTransaction();
        
        var runsFolder = GetOrCreateRunsFolder();
        var service = GetWorkspaceService();
        
        // The existing names are captured once before the loop.
        var childrenNames = runsFolder.Children.Select(x => x.Name).ToList();
        var generatedRuns = new List<Run>();
        foreach (var activity in DlcTables)
        {
            var run = (Run)service.CreateConcept(typeof(Run), runsFolder)!;
            SetRunName(activity, childrenNames, run);   
            TelemetryLogger.LogWorkflowRunGenerated(activity.Value?.DesignLoadCases.Count ?? -1);
            
            run.DesignLoadCasesTable = activity;
            generatedRuns.Add(run);
        }
        
        transaction.Complete();
        tracking.Complete();
        return generatedRuns;
    }

    /// <inheritdoc />
    protected override void ExecutionFaulted(FaultedEventArgs args)
    {
        base.ExecutionFaulted(args);
        args.UpdateDisplayableMessage();
    }

    private static void SetRunName(Reference<DesignLoadCasesTable> activity, List<string> childrenNames, Run run)
    {
        // The default name is "Run_<table>_1"; for table "A", if "Run_A_1" already exists,
        // AutoName picks a new name with prefix "Run_A_".
        var firstRunName = "Run_" + activity.Value!.Name + "_1";
        run.Name = childrenNames.Any(p => p == firstRunName) ? AutoName.GetNewName(childrenNames, "Run_" + activity.Value!.Name + "_") : firstRunName;
    }

    /// <summary>
    /// Takes the first RunsFolder child, or null if there is none.
    /// </summary>
    private RunsFolder? GetRunsFolder() => Children.FirstOrDefault(p => p is RunsFolder) as RunsFolder;

    private RunsFolder GetOrCreateRunsFolder()
    {
        var runsFolder = GetRunsFolder();
        if (runsFolder != null) return runsFolder;
        // A missing folder is created under this workflow and named "Runs".
        runsFolder = (RunsFolder)GetWorkspaceService().CreateConcept(typeof(RunsFolder), this)!;
        runsFolder.Name = "Runs";
        return runsFolder;
    }
    
    /// <summary>
    /// Gets all the runs in the workflow.
    /// </summary>
    /// <returns>An array of runs.</returns>
    private Run[] GetRuns()
    {
        var runsFolder = GetRunsFolder();
        // No folder means no runs, so CanExecute returns false and GetCommand builds an empty
        // composite.
        if (runsFolder == null) return [];
        return runsFolder.Children.OfType<Run>().ToArray();
    }
    
    /// <summary>
    /// Determines the parallel execution option.
    /// </summary>
    public bool UseParallel => ExecutionOption == ExecutionOption.Parallel;

    /// <summary>
    /// The default order of execution for runs in the workflow.
    /// </summary>
    [DataMember]
    [Scriptable(true)]
    public ExecutionOption ExecutionOption
    {
        get => executionOption;
        set
        {
            SetValue(ref executionOption, value);
            // Raised on every assignment, whether or not the value changed, since UseParallel is
            // derived from ExecutionOption.
            RaisePropertyChanged(nameof(UseParallel));
        }
    }
    
    /// <summary>
    /// The maximum amount of processes running concurrently
    /// </summary>
    [DataMember]
    [PropertyTools.DataAnnotations.EnableBy(nameof(UseParallel))]
    [Scriptable(true)]
    [System.ComponentModel.DataAnnotations.Range(1, int.MaxValue)]
    public int MaxProcesses
    {
        get
        {
            // The setter accepts any int, but reads clamp values below 1 and write the result
            // back; setting 0 then reading gives 1.
            if (maxProcesses < 1)
            {
                maxProcesses = 1;

            }
            return maxProcesses;
        }
        set => SetValue(ref maxProcesses, value);
    }

    /// <summary>
    /// The localization keys of the workflow.
    /// </summary>
    public enum LocalizationKeys
    {
        GenerateRuns,
        /// <summary>
        /// Key for the action registered to ExecuteAsync.
        /// </summary>
        ExecuteRuns,
    }
}
