using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;
using MELVENIX.SesamX.SesamWorkflows.Models;
using MELVENIX.SesamX.SesamWorkflows.Services;
using MELVENIX.SesamX.SesamWorkflows.Utilities;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sigma.ConceptCore.ConceptModel;
using GALDALOR.Commons.ModelCore;
using GALDALOR.HydroD.Analysis;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel.Executables;
using GALDALOR.Sigma.ConceptCore.ConceptModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts;
public abstract class LimitStateCheckBase : ExecutableConcept, IExecutableByCommand, IWorkflowChildConcept, IConceptWithSetupCommand
{
    private readonly ExecutionStrategyHolder executionStrategyHolder;
    private bool isCheckedInWorkflow = true;
    private bool generateInputFiles = true;
    private bool copyInputFilesToDlcFolders = true;
    private bool executeConcept = true;
    private int degreeOfParallelism = 2;

    protected LimitStateCheckBase()
    {
        executionStrategyHolder = new();
        SesamWorkflowsServiceContainer.Current?.InjectProperties(executionStrategyHolder);
    }

    protected LimitStateCheckBase(CompositeConcept parent, string name) : base(parent, name)
    {
        executionStrategyHolder = new();
        SesamWorkflowsServiceContainer.Current?.InjectProperties(executionStrategyHolder);
    }

    /// <summary>
    /// The structural analysis this check is based on.
    /// </summary>
    protected abstract Reference<StructuralAnalysis> StructuralAnalysisReference { get; }

    public abstract IExecutableCommand GetCommand();

    public abstract IExecutableCommand GetSetupCommand();

    /// <summary>
    /// Returns true if this concept is a child of a <see cref="Workflow"/>.
    /// </summary>
    public bool IsPartOfWorkflow => GetParent() is Workflow;

    public IList<Reference<StructuralAnalysis>> StructuralAnalyses
    {
        get
        {
            // Outside a workflow, only analyses that are not under a workflow are offered. Inside
            // a workflow, every structural analysis in the model is offered.
            var hasWorkflowAncestor = this.GetAncestors().Any(a => a is IWorkflowConcept);

            return GetRoot().GetDescendants<StructuralAnalysis>()
                .Where(sa => hasWorkflowAncestor || !sa.GetAncestors().Any(a => a is IWorkflowConcept))
                .Select(sa => new Reference<StructuralAnalysis>(sa))
                .ToList();
        }
    }

    /// <summary>
    /// Mirrors the filter in StructuralAnalyses, so a value set by script is judged by the same
    /// rule as the choices shown. An unset reference is accepted here.
    /// </summary>
    protected bool IsStructuralAnalysisAllowed(Reference<StructuralAnalysis> value)
    {
        if (!value.HasValue)
        {
            return true;
        }

        if (this.GetAncestors().Any(a => a is IWorkflowConcept))
        {
            return true;
        }

        return !value.Value.GetAncestors().Any(a => a is IWorkflowConcept);
    }

    public object GetCommandInput()
    {
        // This concept does not supply command input.
        throw new NotSupportedException();
    }

    /// <summary>
    /// No input files are specified for this concept.
    /// </summary>
    /// <returns>Empty list</returns>
    public IEnumerable<string> GetInputFiles()
    {
        yield break;
    }

    /// <summary>
    /// No output files are specified for this concept.
    /// The ExecutableConcept type requires that this method
    /// returns an IEnumerable, therefore an empty enumerable
    /// is returned. 
    /// </summary>
    /// <returns>Empty enumerable</returns>
    public IEnumerable<string> GetOutputFiles()
    {
        return [];
    }

    /// <summary>
    /// Runs the concept. All commands related to the running of the concept is implemented here.
    /// </summary>
    public override bool Execute()
    {
        // If execution strategy is registered, execute using this strategy.
        return executionStrategyHolder.ExecutionStrategy?.RunActivity(ExecuteAsync()) ?? base.Execute();
    }

    public override bool CanExecute()
    {
        return !this.HasAnyErrors && base.CanExecute();
    }

    public override bool ShouldCleanOutputDirectory()
    {
        // Old output is cleaned only when new input files are generated. When they are not,
        // existing files from an earlier run stay in place to be reused.
        return GenerateInputFiles;
    }

    protected override bool IsDeleteFilesBeforeExecution()
    {
        return GenerateInputFiles;
    }
    
    protected override void GetExecutionModel(out IExecutableTask task, out object context, bool throwException = true)
    {
        // There is no execution model. Execution goes through the command or the strategy instead.
        task = null;
        context = null;
    }

    protected override void UpdateCore(CancellationToken ct)
    {
        // Recalculation tasks should be fast, update not supported.
    }

    /// <summary>
    /// Resolves the analysis folder path from the <see cref="DesignLoadCase"/> and <see cref="PathBuilder"/>.
    /// Returns <c>null</c> if the Coupled Analysis Folder is empty.
    /// </summary>
    protected static string? ResolveCoupledAnalysisFolder(DesignLoadCase dlc, PathBuilder pathBuilder)
    {
        // An empty folder name gives null rather than the base path.
        return string.IsNullOrEmpty(dlc.CoupledAnalysisFolder) ? null : pathBuilder.Combine(dlc.CoupledAnalysisFolder).ToPath();
    }

    /// <summary>
    /// Resolves an absolute path from a path that may be relative to the workspace folder.
    /// Returns <c>null</c> if the path is empty.
    /// </summary>
    protected static string? ResolvePath(string? relativePath, PathBuilder pathBuilder)
    {
        return string.IsNullOrEmpty(relativePath) ? null : pathBuilder.Combine(relativePath).ToPath();
    }

    protected ConceptCommandExecutionOptions CreateExecutionOptions(string executionFaultedMessage)
    {
        return new ConceptCommandExecutionOptions
        {
            ExecutionFailedMessage = executionFaultedMessage,
            GenerateInputFiles = GenerateInputFiles && !IsPartOfWorkflow,
            CopyInputFilesToDlcFolders = CopyInputFilesToDlcFolders && IsPartOfWorkflow,
            ExecuteConcept = ExecuteConcept
        };
    }

    /// <summary>
    /// Create the workspace context from the structural analysis.
    /// </summary>
    protected WorkspaceContext CreateWorkspaceContext()
    {
        var analysis = StructuralAnalysisReference.Value;
        var pathBuilder = PathBuilder.CreateAbsolutePathBuilder(GetWorkspace().StartupDirectory);

        // The first load transfer child of the solve analysis is used, if any. Its start time
        // takes precedence over the analysis start time.
        var loadTransfer = analysis?.WasimSolveAnalysis.Value?.Children.FirstOrDefault(c => c is LoadTransferAnalysis) as LoadTransferAnalysis;

        if (analysis is null)
        {
            return new WorkspaceContext(pathBuilder, new DesignLoadCase { Name = string.Empty }, loadTransfer);
        }

        var dlc = new DesignLoadCase
        {
            Name = string.Empty,
            CoupledAnalysisFolder = analysis.CoupledAnalysisFolderPath,
            CoupledAnalysisFileName = analysis.CoupledAnalysisFileName,
            StartTime = loadTransfer?.StartTime.Value ?? analysis.StartTime,
            StopTime = analysis.WasimSolveAnalysis.Value?.Duration.Value ?? analysis.EndTime,
            PermanentLoadFactor = analysis.PermanentLoadFactor,
            EnvironmentalLoadFactor = analysis.EnvironmentalLoadFactor
        };

        return new WorkspaceContext(pathBuilder, dlc, loadTransfer);
    }

    /// <summary>
    /// Gets the working directory for a DLC's execution.
    /// </summary>
    /// <returns>The path to the DLC's working directory.</returns>
    protected string GetDesignLoadCaseWorkingDirectory(string loadCaseName)
    {
        // Each load case gets its own subfolder, named after the load case, under this concept's
        // physical folder.
        var structuralFolderName = Path.Combine(GetPhysicalPath(), loadCaseName);
        return structuralFolderName;
    }

    /// <summary>
    /// Get the structural analysis stru folder that will be used as a input for load recovery.
    /// </summary>
    protected string? GetStruOutputFolder(StructuralAnalysis structural, LoadTransferAnalysis loadTransfer)
    {
        // The output of the load transfer is used only when the solve analysis uses Morison loads
        // alone. Otherwise the value starts as null and falls through to the workflow folder
        // below, as long as a load transfer exists.
        var wasimStru = structural.WasimSolveAnalysis.Value?.IsUsingMorisonLoadsOnly == true ? loadTransfer?.OutputStruFolder : null;
           
        // This also runs when wasimStru is null, since a null path does not exist. The result is
        // still null when no load transfer is given.
        if (!Path.Exists(wasimStru) && loadTransfer is not null)
        {            
            wasimStru = loadTransfer.GetOutputStruFolderForWorkflow();
        }
        return wasimStru;
    }

    /// <summary>
    /// If false, all commands in this concept will be skipped if this concept is part of a ProjectProcessor.
    /// </summary>
    [DataMember]
    [Scriptable(preferConfiguration: true)]
    public bool IsCheckedInWorkflow
    {
        get => isCheckedInWorkflow;
        set => SetValue(ref isCheckedInWorkflow, value);
    }

    [DataMember]
    [Scriptable(preferConfiguration: true)]
    public bool GenerateInputFiles
    {
        get => generateInputFiles;
        set
        {
            // SetValue returns false when the value is unchanged. In that case the copy rule is
            // not enforced again.
            if (!SetValue(ref generateInputFiles, value, PropertyChangedFlags.InvalidatesExecution)) return;
            EnforceCopyInputFilesToDlcFolders();
        }
    }

    [DataMember]
    [Scriptable(preferConfiguration: true), EnableBy(nameof(IsPartOfWorkflow)), VisibleBy(nameof(IsPartOfWorkflow))]
    public bool CopyInputFilesToDlcFolders
    {
        get => copyInputFilesToDlcFolders;
        set
        {
            // copyInputFilesToDlcFolders must remain true when the command will be executed.
            if (!value && RequiresCopyInputFilesToDlcFolders) return;
            SetValue(ref copyInputFilesToDlcFolders, value, PropertyChangedFlags.InvalidatesExecution);
        }
    }

    [DataMember]
    [Scriptable(preferConfiguration: true)]
    public bool ExecuteConcept
    {
        get => executeConcept;
        set
        {
            if (!SetValue(ref executeConcept, value, PropertyChangedFlags.InvalidatesExecution)) return;
            EnforceCopyInputFilesToDlcFolders();
        }
    }

    [DataMember]
    [Scriptable(preferConfiguration: true), ValidationMethod(nameof(ValidateDegreeOfParallelism)), Required]
    public int DegreeOfParallelism
    {
        get => degreeOfParallelism;
        set => SetValue(ref degreeOfParallelism, value, PropertyChangedFlags.InvalidatesExecution);
    }

    protected ValidationResult? ValidateDegreeOfParallelism(string propertyName, object? value)
    {
        // Valid values run from 1 up to the number of logical processors on the current machine.
        // For example, on a machine with 8 processors the range is 1 to 8. The check reads the
        // property itself, not the value argument.
        if (DegreeOfParallelism < 1 || DegreeOfParallelism > Environment.ProcessorCount)
        {
            return new ValidationResult($"Degree of parallelism must be between 1 and {Environment.ProcessorCount}.", [nameof(DegreeOfParallelism)]);
        }

        return ValidationResult.Success;
    }

    protected string? GetBaseFilePath()
    {
        var workspace = GetWorkspace();
        return workspace?.GetPhysicalPath(); // Just the main folder for where to save files
    }

    /// <summary>
    /// Returns true when the concept is part of a workflow and both
    /// <see cref="GenerateInputFiles"/> and <see cref="ExecuteConcept"/> are active,
    /// meaning that <see cref="IWorkflowChildConcept.CopyInputFilesToDlcFolders"/> is required.
    /// </summary>
    private bool RequiresCopyInputFilesToDlcFolders => IsPartOfWorkflow && GenerateInputFiles && ExecuteConcept;

    private void EnforceCopyInputFilesToDlcFolders()
    {
        // When the concept sits in a workflow and both generating input files and executing are
        // on, the copy option is forced back to true. It is called after either of those two
        // settings changes, so turning one of them on again cannot leave copying switched off.
        if (RequiresCopyInputFilesToDlcFolders)
        {
            CopyInputFilesToDlcFolders = true;
        }
    }

}
