/*
 * Collects fatigue results across a set of selected runs and stores the accumulated results on
 * this concept. GetDlcs gathers the run table rows from the selected runs and picks the one
 * checked FlsCheck in their workflow whose check type matches FatigueRunType. GetCommand hands
 * those to a command creator, or returns a failed-validation command when nothing can be gathered.
 * After execution, ExecutionCompleted copies the current inputs into the read-only Results*
 * properties and then reloads the three result tables from files in the concept's folder.
 * ResultsResultsRunType picks both which table is filled and which table is visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using GALDALOR.Commons.ModelCore;
using GALDALOR.HydroD.Analysis;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel.Executables;
using MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results.Dto;
using MELVENIX.SesamX.SesamWorkflows.Enums;
using MELVENIX.SesamX.SesamWorkflows.Utilities;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results;

/// <summary>
/// Executable for calculating and storing fatigue accumulation results
/// </summary>
[RequiredParent(typeof(AnalysesFolder))]
[ExecutionRequiresLicence("WIND")]
public class FlsResultsAccumulation : ExecutableConcept, IExecutableByCommand
{
    /// <summary>
    /// Filled by property injection in both constructors. Execute uses its strategy when one is
    /// present.
    /// </summary>
    private readonly ExecutionStrategyHolder executionStrategyHolder;

    public enum LocalizationKeys
    {
        Execute,
        RunNotExecuted,
        RunFromDifferentWorkflow
    }

    static FlsResultsAccumulation()
    {
        // Registers the Execute command with ExecuteAsync as its action and CanExecute as its
        // enabled check.
        Register<FlsResultsAccumulation>(LocalizationKeys.Execute,
            x => x.ExecuteAsync(),
            x => x.CanExecute());
    }

    /// <summary>
    /// Initializes a new instance of the FlsResultsAccumulation class.
    /// </summary>
    public FlsResultsAccumulation()
    {
        executionStrategyHolder = new ExecutionStrategyHolder();
        // When no service container is current, injection is skipped and the holder is left as
        // constructed.
        SesamWorkflowsServiceContainer.Current?.InjectProperties(executionStrategyHolder);
    }

    /// <summary>
    /// Initializes a new instance of the FlsResultsAccumulation class under the specified parent object.
    /// </summary>
    /// <param name="parent">The parent object.</param>
    /// <param name="name">The name of the new object.</param>
    public FlsResultsAccumulation(CompositeConcept parent, string name)
        : base(parent, name)
    {
        executionStrategyHolder = new ExecutionStrategyHolder();
        SesamWorkflowsServiceContainer.Current?.InjectProperties(executionStrategyHolder);
    }

    public override bool Execute()
    {
        // Blocks with no timeout until pending change notifications are handled, so execution sees
        // up-to-date inputs.
        this.GetChangeNotificationService().WaitOnUpdate(Timeout.Infinite);
        // If the strategy is null, the null-conditional call skips evaluating ExecuteAsync()
        // entirely and control falls through to base.Execute.
        return executionStrategyHolder.ExecutionStrategy?.RunActivity(ExecuteAsync())
               ?? base.Execute();
    }

    protected override void UpdateCore(CancellationToken ct)
    {
    }

    /// <summary>
    /// Both outputs are set to null whatever throwException says. Work for this concept is built
    /// through GetCommand instead of a task model.
    /// </summary>
    protected override void GetExecutionModel(out IExecutableTask task, out object context, bool throwException = true)
    {
        task = null;
        context = null;
    }
    public override bool CanExecute()
    {
        // Only validation errors block execution; for example, an empty Runs list or runs from
        // different workflows fail validation.
        return !HasErrors;
    }

    /// <summary>
    /// Gets RunTable from the Runs
    /// </summary>
    /// <param name="errorMessage">Error message if there were no results to get from any of the Runs.</param>
    /// <returns>FlsCheck concept that results are generated with and list of RunTableRows.
    /// Returns null if RunTable was empty in all Runs.
    /// </returns>
    public Tuple<FlsCheck, List<RunTableRow>> GetDlcs(out string errorMessage)
    {
        // Unresolved references are already dropped here. With no runs the method returns null and
        // leaves errorMessage null.
        var runConcepts = GetRunConcepts();
        errorMessage = null;

        if (!runConcepts.Any())
        {
            return null;
        }

        // Maps the run type to a check type: Screening maps to Screening, and every other run
        // type, such as HotspotPlate, maps to Hotspot.
        var flsCheckRunType = FatigueRunType == FatigueRunType.Screening
            ? FatigueCheckType.Screening
            : FatigueCheckType.Hotspot;

        // Only the first run's workflow is searched. ValidateRuns is what keeps the other runs in
        // that same workflow.
        var workflow = runConcepts.First().FindParent<Workflow>();
        var flsChecks =
            workflow?.FindAll<FlsCheck>(null).Where(p => p.IsCheckedInWorkflow && p.FatigueCheckType == flsCheckRunType)
                .ToArray();

        if (flsChecks == null)
        {
            flsChecks = Array.Empty<FlsCheck>();
        }

        if (flsChecks.Length == 0)
        {
            errorMessage =
                "Could not find any FLS check concepts with results for the selected fatigue run type.";
            return null;
        }

        // This case is only a warning: the message is set, but processing continues with the first
        // match. A later failure below overwrites the message.
        if (flsChecks.Length > 1)
        {
            errorMessage =
                "Found multiple FlsCheck concepts selected in the workflow with the same fatigue check type. It might result in unexpected behavior.";
        }

        var flsCheck = flsChecks.First();

        var dlcs = new List<RunTableRow>();
        foreach (var runConcept in runConcepts)
        {
            var runTable = runConcept.RunTable;
            if (runTable != null)
            {
                // Rows are concatenated in run order without de-duplication. Duplicate DLC names
                // are rejected later by the validation task.
                dlcs.AddRange(runTable);
            }
        }

        if (!dlcs.Any())
        {
            errorMessage = "None of selected runs have yet been executed.";
            return null;
        }

        return new Tuple<FlsCheck, List<RunTableRow>>(flsCheck, dlcs);
    }

    public override void OnReferenceStateChanged(WorkspaceObject source)
    {
        if (source is not Run run)
        {
            return;
        }

        if (run.IsDetached())
        {
            // A run that was detached from the workspace is dropped from Runs by Id. Other state
            // changes are ignored.
            Runs.RemoveWhere(s => s.Id == run.Id);
        }
    }

    #region IExecutableCommand implementation

    public MELVENIX.One.Workflow.CommandModel.ExecutableCommands.IExecutableCommand GetCommand()
    {
        // A null result means one of GetDlcs' failure cases. Its message becomes the failure
        // command's text.
        var successful = GetDlcs(out var errorMessage);
        if (successful == null)
        {
            return new FlsAccumulationFailedValidationCommand(errorMessage);
        }

        // Makes sure the concept's directory exists before the command is built.
        CreateDirectory();
        var commandCreator = new FlsAccumulationCommandCreator(this);
        // errorMessage is null here or holds the multiple-FlsCheck warning, which the command
        // carries forward.
        return commandCreator.CreateAccumulationCommand(
            GetWorkspace()?.StartupDirectory,
            successful.Item1,
            successful.Item2,
            errorMessage);
    }

    public object GetCommandInput()
    {
        return null;
    }

    public IEnumerable<string> GetInputFiles()
    {
        yield break;
    }

    public IEnumerable<string> GetOutputFiles()
    {
        return [];
    }

    #endregion

    #region Results

    protected override void ExecutionCompleted(object context)
    {
        base.ExecutionCompleted(context);
        // Snapshots the inputs that produced these results, so later edits to the inputs do not
        // change what is reported.
        ResultsResultsRunType = FatigueRunType.ToString();
        ResultsProbabilityMode = LocalizationService.GetString(ProbabilityMode.ToString(), typeof(ProbabilityMode));
        ResultsYearsOfAccumulation = YearsOfAccumulation;
        ResultsExecutionDate = DateTime.Now;
        ResultsExecutedByRuns = string.Join(", ", GetRunConcepts().Select(r => r.Name));
        // Hides the result properties while the tables are reloaded. If loading throws, they stay
        // hidden.
        AreResultsAvailable = false;
        LoadResultsFromFile();
    }

    protected override void LoadResultsFromFile()
    {
        // Blocks on the async load so that results are in place when this method returns.
        LoadAccumulatedResults().Wait();
    }

    private async Task LoadAccumulatedResults()
    {
        //clear tables:
        ScreeningResults.Clear();
        HotSpotResults.Clear();
        HotSpotMultidirectionalResults.Clear();
        // Result files are read from this concept's physical folder, together with the capacity
        // model file named by the command creator.
        var pathBuilder = PathBuilder.CreateAbsolutePathBuilder(GetPhysicalPath());
        var resultReader = new AccumulatedDisplayResultsReader(JsonSerializer,
            pathBuilder, FlsAccumulationCommandCreator.CapacityModelFileName);
        // The cases match FatigueRunType names as written by ExecutionCompleted. Any other value
        // leaves all three tables empty, yet results are still marked available.
        switch (ResultsResultsRunType)
        {
            case "Screening":
                List<ScreeningAccumulationResultRow> screeningResults = await resultReader.GetScreeningResults();
                ScreeningResults.AddRange(screeningResults);
                break;
            case "HotspotPlate":
                List<HotspotAccumulationResultRow> hotSpotResults = await resultReader.GetHotspotResults();
                HotSpotResults.AddRange(hotSpotResults);
                break;
            case "HotspotPlateMultidirectional":
                List<HotspotMultidirectionalAccumulationResultRow> hotSpotMultidirectionalResults =
                    await resultReader.GetHotspotMultidirectionalResults();
                HotSpotMultidirectionalResults.AddRange(hotSpotMultidirectionalResults);
                break;
        }
        AreResultsAvailable = true;
    }

    #endregion

    #region Serialized Properties

    private IList<Run> GetRunConcepts()
    {
        // Skips references that did not resolve to a Run.
        return Runs.Where(p => p.HasValue).Select(p => p.Value).ToList();
    }

    public IEnumerable<Reference<Run>> RunSource =>
        GetWorkspace().FindAll<Run>().Select(p => new Reference<Run>(p)).ToList();

    [DataMember]
    [MultipleSelection]
    [ItemsSourceProperty(nameof(RunSource))]
    [Scriptable]
    [NotEmptyList]
    [ValidationMethod(nameof(ValidateRuns))]
    public ReferentialList<Run> Runs
    {
        get
        {
            // The list is created lazily, so the CollectionChanged handler is attached once. A
            // list assigned through the setter gets no handler.
            if (field == null)
            {
                field = new ReferentialList<Run>(this, "Runs");
                field.CollectionChanged += (sender, args) => { RequestUpdate(); };
            }

            // References are re-resolved on every read, so callers always get resolved values.
            field.ResolveAll();

            return field;
        }
        set => field = value;
    }

    private ValidationResult ValidateRuns(string propertyName, IEnumerable<Reference<Run>> runs)
    {
        // Unresolved references are filtered out first, so an all-unresolved list passes as empty
        // here.
        var refs = (runs as Reference<Run>[] ?? runs.ToArray()).Where(p => p.HasValue).ToArray();
        if (refs.Length == 0)
        {
            return ValidationResult.Success;
        }

        if (refs.All(p => p.HasValue))
        {
            //if no parent is yet set, then those runs are not yet in a workflow:
            var parentWorkflow = refs.First().Value.FindParent<Workflow>();
            // Runs not yet in a workflow skip the check; any other run not yet in a workflow counts
            // as being from a different workflow.
            if (parentWorkflow != null &&
                refs.Any(p => p.Value.FindParent<Workflow>()?.Id != parentWorkflow.Id))
            {
                return this.CreateLocalizedValidationResult(LocalizationKeys.RunFromDifferentWorkflow);
            }
        }

        return ValidationResult.Success;
    }

    [DataMember]
    [Scriptable]
    public FatigueRunType FatigueRunType
    {
        get;
        set => SetValue(ref field, value);
    }

    [DataMember]
    [Scriptable]
    public ProbabilityMode ProbabilityMode
    {
        get;
        set
        {
            SetValue(ref field, value);
            // YearsOfAccumulationEnabled is derived from this value, so bindings to it must be
            // told that it changed.
            RaisePropertyChanged(nameof(YearsOfAccumulationEnabled));
        }
    }

    /// <summary>
    /// Years only matter for modes other than AbsoluteOccurrence.
    /// </summary>
    public bool YearsOfAccumulationEnabled => ProbabilityMode != ProbabilityMode.AbsoluteOccurrence;

    [DataMember]
    [Scriptable]
    [GreaterThanZero]
    [EnableBy(nameof(YearsOfAccumulationEnabled))]
    public int YearsOfAccumulation { get; set => SetValue(ref field, value); } = 20;

    [DataMember]
    [Scriptable]
    public bool SumOccurrencesForSelectedOnly { get; set => SetValue(ref field, value); }
    
    [XmlIgnore]
    public bool AreResultsAvailable { get; set; }

    #region Results properties

    /// <summary>
    /// Typically Runs from different workflows but still related hence kept as string
    /// </summary>
    [DataMember]
    [Scriptable(false)]
    [System.ComponentModel.ReadOnly(true)]
    public string ResultsExecutedByRuns { get; set => SetValue(ref field, value); }

    [DataMember]
    [Scriptable(false)]
    [System.ComponentModel.ReadOnly(true)]
    [GALDALOR.Sesam.Commons.ConceptCore.VisibleBy(nameof(AreResultsAvailable))]
    public DateTime? ResultsExecutionDate { get; set => SetValue(ref field, value); }

    [DataMember]
    [Scriptable(false)]
    [System.ComponentModel.ReadOnly(true)]
    [GALDALOR.Sesam.Commons.ConceptCore.VisibleBy(nameof(AreResultsAvailable))]
    public string ResultsResultsRunType { get; set => SetValue(ref field, value); }

    [DataMember]
    [Scriptable(false)]
    [System.ComponentModel.ReadOnly(true)]
    [GALDALOR.Sesam.Commons.ConceptCore.VisibleBy(nameof(AreResultsAvailable))]
    public string ResultsProbabilityMode { get; set => SetValue(ref field, value); }

    [DataMember]
    [System.ComponentModel.ReadOnly(true)]
    [GALDALOR.Sesam.Commons.ConceptCore.VisibleBy(nameof(AreResultsAvailable))]
    public int ResultsYearsOfAccumulation { get; set => SetValue(ref field, value); }

    [LargeCollection]
    [XmlIgnore]
    [GALDALOR.Sesam.Commons.ConceptCore.VisibleBy(nameof(ResultsResultsRunType), "Screening")]
    public BulkRelationalList<ScreeningAccumulationResultRow> ScreeningResults
    {
        get
        {
            field ??= new BulkRelationalList<ScreeningAccumulationResultRow>(this, nameof(ScreeningResults));
            return field;
        }
        set;
    }

    [LargeCollection]
    [XmlIgnore]
    [GALDALOR.Sesam.Commons.ConceptCore.VisibleBy(nameof(ResultsResultsRunType), "HotspotPlate")]
    public BulkRelationalList<HotspotAccumulationResultRow> HotSpotResults
    {
        get
        {
            field ??= new BulkRelationalList<HotspotAccumulationResultRow>(this, nameof(HotSpotResults));
            return field;
        }
        set;
    }

    [LargeCollection]
    [XmlIgnore]
    [GALDALOR.Sesam.Commons.ConceptCore.VisibleBy(nameof(ResultsResultsRunType), "HotspotPlateMultidirectional")]
    public BulkRelationalList<HotspotMultidirectionalAccumulationResultRow>
        HotSpotMultidirectionalResults
    {
        get
        {
            field ??=
                new BulkRelationalList<HotspotMultidirectionalAccumulationResultRow>(this,
                    nameof(HotSpotMultidirectionalResults));
            return field;
        }
        set;
    }

    #endregion Results properties

    #endregion Serialized Properties
}
