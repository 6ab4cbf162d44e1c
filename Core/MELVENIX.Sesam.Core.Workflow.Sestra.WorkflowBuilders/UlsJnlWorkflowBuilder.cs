/*
 * Turns journal commands into analysis network nodes for buckling and yield checks. Assign, Define
 * and Select commands only record directives, either on the buckling or yield run builder or in
 * the shared state. A Run command with a buckling or yield check hands that shared state to the
 * matching builder and streams its nodes. It then clears the shared material factor and load case
 * selection flags. Every step is a lazy iterator, so directives are recorded and runs are counted
 * only as BuildWorkflow is enumerated, command by command.
 */
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.Core.Messages;


namespace MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;
using YieldCheck = MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run.YieldCheck;

public class UlsJnlWorkflowBuilder : IJnlWorkflowBuilder
{
    private readonly BucklingRunBuilder bucklingRunBuilder;
    private readonly YieldRunBuilder yieldRunBuilder;

    private readonly UlsSharedWorkflowState sharedState;

    private List<YieldStressFactorDirective>? yieldStressFactorDirectives;
    
    public UlsJnlWorkflowBuilder(IEnumerable<EntSGCMn> capacityModels, IUlsFemModel ulsFemModel, EngineeringTolerances tolerances,  string workingDirectory, MELVENIX.Sesam.Core.Messages.ResultOutputConfiguration outputConfiguration, SifYieldModelJson yieldModel)
    {
        // The models are copied to an array so the incoming sequence is enumerated only once,
        // here.
        var spIds = capacityModels.ToArray();
        sharedState = new UlsSharedWorkflowState
        {
            OutputConfiguration = outputConfiguration
        };
        bucklingRunBuilder = new BucklingRunBuilder(spIds, ulsFemModel, tolerances, workingDirectory);
        yieldRunBuilder = new YieldRunBuilder(yieldModel, workingDirectory, outputConfiguration);
        
        yieldStressFactorDirectives = new List<YieldStressFactorDirective>();
    }

    /// <summary>
    /// Both counts grow only while run nodes are enumerated, so they reflect the part of the
    /// workflow consumed so far.
    /// </summary>
    public int NumberOfRuns => NumberOfBucklingRuns + NumberOfYieldRuns;

    public int NumberOfBucklingRuns => bucklingRunBuilder.NumberOfRuns;

    public int NumberOfYieldRuns => yieldRunBuilder.NumberOfRuns;

    public IEnumerable<IAnalysisNetworkNode> BuildWorkflow(IEnumerable<IExecutionAction> commands)
    {
        foreach (var command in commands)
        {
            var nodes = Process(command);
            // Process returns null for unhandled command kinds, and the recording steps yield null
            // placeholders; both are skipped here.
            if (nodes != null)
            {
                foreach (var node in nodes)
                {
                    if (node != null)
                    {
                        yield return node;
                    }
                }
            }
        }
    }        

    //Can return null Nodes
    private IEnumerable<IAnalysisNetworkNode>? Process(IExecutionAction command)
    {
        return command switch
        {
            Assign assignCommand => ParseAssignCommand(assignCommand),
            Define defineCommand => ParseDefineCommand(defineCommand),
            Select selectCommand => ParseSelectCommand(selectCommand),
            Run runCommand => ParseRunCommand(runCommand),
            _ => null
        };
    }

    private IEnumerable<IAnalysisNetworkNode> ParseAssignCommand(Assign assignCommand)
    {
        switch (assignCommand.Directive)
        {           
            // The material factor goes to the shared state, which is cleared after each run, so it
            // applies only to the next run. The builder-specific directives below are not touched
            // by that clear.
            case MaterialFactorDirective directive:
                sharedState.MaterialFactorDirective = directive;
                sharedState.MaterialFactorDirectiveIsAssigned = true;
                break;
            case BucklingLoadFactorsDirective directive:
                // Load factors carry no flag; the latest assignment replaces the previous one.
                bucklingRunBuilder.LoadFactors = directive;
                break;
            case EffectiveWidthMethodDirective directive:
                bucklingRunBuilder.EffectiveWidthMethodDirective = directive;
                bucklingRunBuilder.EffectiveWidthMethodDirectiveIsAssigned = true;
                break;
            case YieldStressFactorDirective yieldStressFactorDirective:
                // Yield stress factors accumulate in a list instead of replacing each other, so
                // two assignments made before a run both end up in the builder's list.
                yieldRunBuilder.YieldStressFactorDirectives.Add(yieldStressFactorDirective);
                yieldRunBuilder.YieldStressFactorDirectiveIsDefined = true;
                break;
        };

        // This null placeholder makes the method an iterator, so the switch runs on the first
        // MoveNext; BuildWorkflow drops the null.
        yield return null;
    }

    private IEnumerable<IAnalysisNetworkNode> ParseSelectCommand(Select selectCommand)
    {
        var node = selectCommand.Directive is LoadCase loadCase
            ? SelectLoadCase(loadCase)
            : null;
        yield return node;
    }

    private IAnalysisNetworkNode? SelectLoadCase(LoadCase loadCaseDirective)
    {
        // The first load case selection after a clear starts a new directive object, so lists from
        // an earlier run are not extended.
        if (!sharedState.LoadCaseSelectionDirectiveIsDefined)
        {
            sharedState.LoadCaseSelectionDirective = new LoadCaseSelectionDirective();
            sharedState.LoadCaseSelectionDirectiveIsDefined = true;
        }

        // An Exclude selection empties the ids and names collected so far before the current
        // selection is added.
        if (loadCaseDirective.LoadCaseSelectionCriteria.LoadCaseFilterType == LoadCaseFilterType.Exclude)
        {
            sharedState.LoadCaseSelectionDirective!.LoadCaseIds.Clear();
            sharedState.LoadCaseSelectionDirective!.LoadCaseNames.Clear();
        }

        if (loadCaseDirective.LoadCaseSelectionCriteria.LoadCaseSelection.Type == LoadCaseSelectionType.Name)
        {          
            var nameSelection = (LoadCaseName?)loadCaseDirective.LoadCaseSelectionCriteria.LoadCaseSelection;
            var name = nameSelection?.Name;
            // A numeric name such as "12" is stored as load case id 12, while "LC1" stays a name.
            // A null name fails parsing and is stored as a null name, which later makes load case
            // conversion throw InvalidOperationException.
            if (int.TryParse(name, out var id))
            {
                sharedState.LoadCaseSelectionDirective!.LoadCaseIds.Add(id);
            }
            else
            {
                sharedState.LoadCaseSelectionDirective!.LoadCaseNames.Add(nameSelection?.Name);
            }
        }

        // Load case selection only updates the shared state and creates no node, so this is always
        // null.
        return null;
    }

    private IEnumerable<IAnalysisNetworkNode> ParseDefineCommand(Define defineCommand)
    {
        switch (defineCommand.Directive)
        {
            // Time history directives have no flag. Support type and result point directives also
            // set a matching flag.
            case TimeHistoryBucklingTimeDirective definitionDirective:
                bucklingRunBuilder.TimeHistoryDirective = definitionDirective;
                break;
            case TimeHistoryYieldTimeDirective definitionDirective:
                yieldRunBuilder.TimeHistoryDirective = definitionDirective;
                break;
            case BucklingSupportTypeDirective definitionDirective:
                bucklingRunBuilder.BucklingSupportTypeDirective = definitionDirective;
                bucklingRunBuilder.BucklingSupportTypeDirectiveIsDefined = true;
                break;
            case YieldElementResultPointsDirective definitionDirective:
                yieldRunBuilder.YieldElementResultPointsDirective = definitionDirective;
                yieldRunBuilder.YieldElementResultPointsDirectiveIsDefined = true;
                break;
        }

        yield return null;             
    }

    private IEnumerable<IAnalysisNetworkNode> ParseRunCommand(Run runCommand)
    {
        switch (runCommand.Directive)
        {
            case BucklingCheck checkDirective:
                bucklingRunBuilder.BucklingCheck = checkDirective;
                // The buckling builder also receives the whole Run command, not just its
                // directive.
                bucklingRunBuilder.RunCommand = runCommand;
                foreach (var node in bucklingRunBuilder.Build(sharedState))
                {
                    yield return node;
                }
                break;
            case YieldCheck checkDirective:
                yieldRunBuilder.YieldCheck = checkDirective;
                foreach (var node in yieldRunBuilder.Build(sharedState))
                {
                    yield return node;
                }
                break;
            default:
                // Other run directives end the sequence here, so the shared directives are not
                // cleared.
                yield break;
        }
        // This is reached only after the caller consumes every node of a buckling or yield run.
        // Stopping enumeration early leaves the material factor and load case selection in effect.
        sharedState.ClearSharedDirectives();
    }
}
