/*
 * Holds a ULS check's links to a capacity model and a structural analysis, plus file paths, and
 * turns them into executable commands for one design load case. GetCommand and GetSetupCommand
 * both build a workspace context. They pass its path builder, design load case and optional load
 * transfer to CreateSpecificationProvider, which combines a model configuration and an execution
 * configuration into a UlsAnalysisSpecificationProvider. The provider then produces either the
 * main ULS command or the setup command. Reference properties are resolved on every read, and file
 * paths are stored relative to GetBaseFilePath. A static constructor registers an Execute action
 * that is hidden for checks placed under a Workflow.
 */
using System.Linq;
using System.Runtime.Serialization;
using MELVENIX.SesamX.SesamWorkflows.Concepts.Uls.ExecutionModel;
using MELVENIX.SesamX.SesamWorkflows.Enums;
using MELVENIX.SesamX.SesamWorkflows.Utilities;
using GALDALOR.Commons.ModelCore;
using GALDALOR.HydroD.Analysis;
using GALDALOR.HydroD.HydroModeling;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ElementModel;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts;

/// <summary>
/// The ULS check to run for a design load case.
/// </summary>
[RequiredParent(typeof(AnalysesFolder), typeof(CompositeActivity))]
[ExecutionRequiresLicence("WIND")]
public class UlsCheck : LimitStateCheckBase
{
    private Reference<CapacityModel> capacityModel;
    private Reference<StructuralAnalysis> structuralAnalysis;
    /// <summary>
    /// Selects which input is enabled through EnableBy: StructuralAnalysis when Calculated,
    /// ResultSourceFile when DirectInput.
    /// </summary>
    private ResultFileInputType sourceOfResults;
    private string resultSourceFile;
    /// <summary>
    /// Relative path; when null or empty, ResolveJnlFilePath yields null and no JNL path reaches
    /// the commands.
    /// </summary>
    private string jnlFile;

    static UlsCheck()
    {
        // The availability predicate needs both CanExecute and a parent that is not a Workflow, so
        // a check directly under a Workflow cannot be started from this action.
        ConceptAction.Register<UlsCheck>(
            LocalizationKeys.Execute,
            x => x.ExecuteAsync(),
            x => x.CanExecute() && x.GetParent() is not Workflow,
            true,
            null,
            true);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UlsCheck"/> class.
    /// </summary>
    public UlsCheck()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UlsCheck"/> class.
    /// </summary>
    /// <param name="parent">The parent composite concept.</param>
    /// <param name="name">The name of the concept.</param>
    public UlsCheck(CompositeConcept parent, string name) : base(parent, name)
    {
    }

    /// <summary>
    /// The reference to the capacity model for the result check.
    /// </summary>
    [DataMember]
    [RequiredReference]
    [Scriptable(true)]
    public Reference<CapacityModel> CapacityModel
    {
        get
        {
            // The backing reference is resolved in place through the ref argument on each read,
            // before it is returned.
            ResolveReference(ref capacityModel);
            return capacityModel;
        }
        set => SetReference(ref capacityModel, value);
    }

    /// <summary>
    /// Determines if the source of the results is from calculated input.
    /// </summary>
    public bool UseCalculatedInput => SourceOfResults == ResultFileInputType.Calculated;

    /// <summary>
    /// Determines if the source of the results is from a result file direct input.
    /// </summary>
    public bool UseDirectInput => SourceOfResults == ResultFileInputType.DirectInput;

    /// <summary>
    /// The reference to the structural analysis for the result check.
    /// </summary>
    [DataMember]
    [RequiredReference]
    [Scriptable(true)]
    [EnableBy(nameof(UseCalculatedInput))]
    [ItemsSourceProperty(nameof(StructuralAnalyses))]
    public Reference<StructuralAnalysis> StructuralAnalysis
    {
        get
        {
            ResolveReference(ref structuralAnalysis);
            return structuralAnalysis;
        }
        set
        {
            // A value rejected by IsStructuralAnalysisAllowed is dropped without error, and the
            // previous reference is kept.
            if (!IsStructuralAnalysisAllowed(value)) return;
            SetReference(ref structuralAnalysis, value);
        }
    }
    
    /// <summary>
    /// Determines if the source of the results is from direct input.
    /// </summary>
    [DataMember]
    [Scriptable(true)]
    public ResultFileInputType SourceOfResults
    {
        get => sourceOfResults;
        set
        {
            // Returns early when SetValue reports no change, so the derived flags are only
            // re-notified on a real change.
            if (!SetValue(ref sourceOfResults, value)) return;
            // UseDirectInput and UseCalculatedInput are computed from SourceOfResults, so they
            // need their own notifications for EnableBy bindings to refresh.
            RaisePropertyChanged(nameof(UseDirectInput));
            RaisePropertyChanged(nameof(UseCalculatedInput));
        }
    }

    /// <summary>
    /// The reference to the result file input.
    /// </summary>
    [DataMember]
    [EnableBy(nameof(UseDirectInput))]
    [InputFilePath(filter: "All files|*.SIN")]
    [Scriptable(true)]
    public string ResultSourceFile
    {
        get => resultSourceFile;
        set
        {
           // The incoming path is converted to one relative to GetBaseFilePath before storing, so
           // the getter returns the relative form, not what was assigned.
           var path= GetRelativePath(value, GetBaseFilePath());
           SetValue(ref resultSourceFile, path);
        }
    }

    /// <summary>
    /// The reference to the SIMO JNL file used to generate the coupled analysis.
    /// If not specified, it will be assumed that the coupled analysis has already been generated.
    /// </summary>
    [DataMember]
    [InputFilePath(filter: "All files|*.JNL")]
    [Scriptable(true)]
    public string JnlFile
    {
        get => jnlFile;
        set
        {
            var path = GetRelativePath(value, GetBaseFilePath());
            SetValue(ref jnlFile, path);
        }
    }

    /// <inheritdoc />
    protected override Reference<StructuralAnalysis> StructuralAnalysisReference => StructuralAnalysis;

    /// <inheritdoc/>
    public override IExecutableCommand? GetCommand()
    {
        // A check with errors yields no command. Directory creation happens only for a check that
        // is not under a Workflow.
        if (HasAnyErrors) return null;
        if (GetParent() is not Workflow)
        {
            CreateDirectory();
        }

        var context = CreateWorkspaceContext();
        // The same context values feed both the provider and the DLC parameters, so model,
        // execution and case settings agree.
        var specificationProvider = CreateSpecificationProvider(context.PathBuilder, context.Dlc, context.LoadTransfer);
        return specificationProvider.CreateUlsCommand(
            ResolveJnlFilePath(context.PathBuilder),
            CreateDlcParameters(context.Dlc, context.PathBuilder),
            CreateExecutionOptions(this.GetLocalizedString(LocalizationKeys.ExecutionFaultedMessage)));
    }

    /// <inheritdoc />
    public override IExecutableCommand? GetSetupCommand()
    {
        // The setup command exists only when GenerateInputFiles is on and there are no errors;
        // unlike GetCommand, no directory is created here.
        if (!GenerateInputFiles || HasAnyErrors) return null;

        var context = CreateWorkspaceContext();
        var dlc = context.Dlc;
        var pathBuilder = context.PathBuilder;
        var specificationProvider = CreateSpecificationProvider(pathBuilder, dlc, context.LoadTransfer);
        // The folder and file name passed here match the dirname and filename that
        // CreateDlcParameters gives the main command, so the setup output is where the run looks
        // for it.
        return specificationProvider.CreateUlsSetupCommand(
            ResolveJnlFilePath(pathBuilder),
            ResolveCoupledAnalysisFolder(dlc, pathBuilder),
            dlc.CoupledAnalysisFileName);
    }

    /// <inheritdoc />
    public override void OnReferenceStateChanged(WorkspaceObject source)
    {
        base.OnReferenceStateChanged(source);
        // When a referenced object changes, the reference is rebuilt from its Id through the
        // public setters, so the StructuralAnalysis case still goes through
        // IsStructuralAnalysisAllowed.
        switch (source)
        {
            case StructuralAnalysis analysis:
                StructuralAnalysis = Reference<StructuralAnalysis>.Parse(analysis.Id);
                break;
            case CapacityModel capacityModel:
                CapacityModel = Reference<CapacityModel>.Parse(capacityModel.Id);
                break;
        }
    }

    /// <summary>
    /// Copies the case's name, load factors and start/stop times; the restart file name and type
    /// are passed as null.
    /// </summary>
    private static UlsDlcAnalysisParameters CreateDlcParameters(DesignLoadCase dlc, PathBuilder pathBuilder)
    {
        var dlcFolder = ResolveCoupledAnalysisFolder(dlc, pathBuilder);
        return new UlsDlcAnalysisParameters(
            dirname: dlcFolder,
            filename: dlc.CoupledAnalysisFileName,
            name: dlc.Name,
            saveRestartFileName: null,
            permanentLoadFactor: dlc.PermanentLoadFactor,
            environmentalLoadFactor: dlc.EnvironmentalLoadFactor,
            type: null,
            stopTime: dlc.StopTime,
            startTime: dlc.StartTime);
    }
    
    private UlsAnalysisSpecificationProvider CreateSpecificationProvider(PathBuilder pathBuilder, DesignLoadCase dlc,
        LoadTransferAnalysis? loadTransfer)
    {
        var modelConfiguration = CreateModelConfiguration(pathBuilder, loadTransfer);
        var executionConfiguration = CreateExecutionConfiguration(dlc, loadTransfer);
        return new UlsAnalysisSpecificationProvider(modelConfiguration, executionConfiguration);
    }

    private UlsModelConfiguration CreateModelConfiguration(PathBuilder pathBuilder,
        LoadTransferAnalysis? loadTransfer)
    {
        // References and Precompute are read through .Value; both callers reach here only after
        // their HasAnyErrors check.
        var structuralAnalysis = StructuralAnalysis.Value;
        var precompute = structuralAnalysis.Precompute.Value;
        var runDirectory = pathBuilder.ToPath();
        var capacityModel = CapacityModel.Value;
        var struOutputFolder = GetStruOutputFolder(structuralAnalysis, loadTransfer);
        
        var superElementFileName = pathBuilder.Combine(capacityModel.ElementModel.Value.FileName).ToPath();
        var capacityModelFile = pathBuilder.Combine(capacityModel.CapacityModelFileName).ToPath();
        // The precompute output directory is made relative to the run directory and then
        // recombined through the path builder, giving the load model folder in the same form as
        // the other run paths.
        var loadModelFolderRelativePath = PathUtilities.GetRelativePath(runDirectory, precompute.GetOutputDirectoryPath());
        var loadModelFolder = pathBuilder.Combine(loadModelFolderRelativePath).ToPath();
        
        return new UlsModelConfiguration(
            superElementFileName,
            capacityModelFile,
            capacityModel.ElementModel.Value.GetTopLevelSuperElementNumber(),
            loadModelFolder,
            precompute.OutputType,
            runDirectory,
            struOutputFolder,
            structuralAnalysis.CoupledAnalysisType,
            structuralAnalysis.UseBinFilesForReconstruction,
            structuralAnalysis.WasimSolveAnalysis.HasValue);
    }

    private AnalysisExecutionConfiguration CreateExecutionConfiguration(DesignLoadCase dlc,
        LoadTransferAnalysis? loadTransfer)
    {
        var structuralAnalysis = StructuralAnalysis.Value;
        // The load transfer step wins when a load transfer exists; otherwise the WasimSolve time
        // step is used, and the result is null if neither exists.
        var timeStep = loadTransfer != null
            ? loadTransfer.Step.Value
            : structuralAnalysis.WasimSolveAnalysis.Value?.TimeStep.Value;
        
        return new AnalysisExecutionConfiguration(
            structuralAnalysis.Options == StructuralAnalysisType.ResponseReconstruction,
            structuralAnalysis.GenerateResultsInterfaceFile,
            GetDesignLoadCaseWorkingDirectory(dlc.Name), DegreeOfParallelism,
            structuralAnalysis.IncludeDriftMotionCorrection,
            timeStep,
            loadTransfer?.StruSteps);
    }

    private string? ResolveJnlFilePath(PathBuilder pathBuilder)
    {
        // Null or empty JnlFile gives null, meaning the coupled analysis is taken as already
        // generated.
        return !string.IsNullOrEmpty(JnlFile)
            ? pathBuilder.Combine(JnlFile).ToPath()
            : null;
    }

    /// <summary>
    /// The localization keys of the ULS check.
    /// </summary>
    public enum LocalizationKeys
    {
        Execute,
        /// <summary>
        /// Used by GetCommand for the message shown when execution faults.
        /// </summary>
        ExecutionFaultedMessage,
    }
}
