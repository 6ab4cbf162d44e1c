/*
 * Defines a workspace concept that configures and launches a precompute run from a chosen hydro
 * model, loading condition, frequency domain condition and structural element model, plus optional
 * extra nodes taken from a Morison model, a SIMA force file or a Bladed pos file. The run goes
 * through an injected execution strategy, or through a command built by PrecomputeExecutionHelper
 * from this concept's settings. Reference properties resolve lazily and raise change notifications
 * for the values derived from them. A private dictionary remembers which loading condition was
 * picked for each hydro model, so switching models restores the earlier choice. Eight run-option
 * flags are kept in step with the All property.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.SesamX.SesamWorkflows.Enums;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Commons.ModelCore;
using GALDALOR.HydroD.Analysis;
using GALDALOR.HydroD.HydroModeling;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel.Executables;
using DotsEnv;
using System.ComponentModel.DataAnnotations;
using GALDALOR.Sesam.Commons.ApplicationCore.Paths;
using MELVENIX.SesamX.SesamWorkflows.Actions;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts;

/// <summary>
/// Only an AnalysesFolder or a CompositeActivity may be the parent, and running it needs the WIND
/// licence.
/// </summary>
[RequiredParent(typeof(AnalysesFolder), typeof(CompositeActivity))]
[ExecutionRequiresLicence("WIND")]
public class Precompute : ExecutableConcept, IExecutableByCommand
{

    /// <summary>
    /// Receives its strategy by property injection in both constructors; if no service container is
    /// current, nothing is injected.
    /// </summary>
    private readonly ExecutionStrategyHolder executionStrategyHolder;

    private Reference<IHydroModel> hydroModel;
    private Reference<MorisonModel> morisonModel;
    private AdditionalNodesSource additionalNodesSource;
    private Reference<IElementModelConcept> structuralElementModel;
    private Reference<LoadingCondition> loadingCondition;
    private Reference<FrequencyDomainCondition> frequencyDomainCondition;
    private bool useExternalNodesFromMorison;
    private string simaForceFile;
    private string posFile;
    public enum LocalizationKeys
    {
        Execute
    }

    static Precompute()
    {
        // Registers the Execute action once per type, wired to ExecuteAsync and gated by
        // CanExecute.
        ConceptAction.Register<Precompute>(
            LocalizationKeys.Execute,
            x => x.ExecuteAsync(),
            x => x.CanExecute()
        );
    }

    [SuppressMessage("ReSharper", "ConvertConstructorToMemberInitializers")]
    public Precompute()
    {
        executionStrategyHolder = new ExecutionStrategyHolder();
        SesamWorkflowsServiceContainer.Current?.InjectProperties(executionStrategyHolder);
    }

    [SuppressMessage("ReSharper", "ConvertConstructorToMemberInitializers")]
    public Precompute(CompositeConcept parent, string name)
        : base(parent, name)
    {
        executionStrategyHolder = new ExecutionStrategyHolder();
        SesamWorkflowsServiceContainer.Current?.InjectProperties(executionStrategyHolder);
    }
    
    /// <summary>
    /// Always true, so every EnableBy(nameof(RunOptionsEnabled)) flag below stays editable.
    /// </summary>
    public bool RunOptionsEnabled => true; 
    /// <summary>
    /// Mirrors FromSimaFile and changes only when AdditionalNodesSource changes.
    /// </summary>
    public bool UseSimaForceChecker => FromSimaFile;
    
    public IList<Reference<IElementModelConcept>> ElementModels
    {
        get
        {
            // Builds a new list on each read, holding every ElementModel anywhere under the
            // workspace root; this is the item source for StructuralElementModel.
            return this.GetRoot().GetDescendants<ElementModel>()
                .Select(el => new Reference<IElementModelConcept>(el))
                .ToList();
        }
    }

    public IList<Reference<LoadingCondition>> LoadingConditions
    {
        get
        {
            // Returns an empty list when no hydro model is set or it has no LoadingCondition
            // descendants; otherwise wraps each descendant in a new reference.
            if (!HydroModel.HasValue || !((HydroModel)HydroModel.Value).GetDescendants<LoadingCondition>().Any())
            {
                return new List<Reference<LoadingCondition>>();
            }
                
            return ((HydroModel)HydroModel.Value).GetDescendants<LoadingCondition>()
                .Select(lc => new Reference<LoadingCondition>(lc))
                .ToList();
        }
    }
    
    /// <summary>
    /// Executes the concept via the execution strategy, with direct execution as fallback option.
    /// </summary>
    /// <returns>True if command execution was successful, otherwise false.</returns>
    public override bool Execute()
    {
        // Waits on the change notification service before the run so that pending property updates
        // are settled first.
        this.GetChangeNotificationService().WaitOnUpdate(-1);
        // If ExecutionStrategy is null, the whole ?. chain short-circuits, so ExecuteAsync is
        // never called and base.Execute runs instead.
        return executionStrategyHolder.ExecutionStrategy?.RunActivity(ExecuteAsync()) ?? base.Execute();
    }

    /// <summary>
    /// Maps each hydro model to the loading condition last chosen for it. LoadingCondition's setter
    /// and OnHydroModelChanged fill it, and OnHydroModelChanged reads it back.
    /// </summary>
    private readonly Dictionary<HydroModel, LoadingCondition> loadingConditions = new();

    /// <summary>
    /// Called by SetReferenceWithDependencies when HydroModel changes. Example: model A has LC1 and
    /// the user switches to B. LC1 is stored under A, and since B has no entry LoadingCondition is
    /// cleared to default. Switching back to A restores LC1.
    /// </summary>
    private void OnHydroModelChanged(
        Reference<IHydroModel> oldValue,
        Reference<IHydroModel> value)
    {
        if (oldValue.HasValue && LoadingCondition.HasValue)
        {
            loadingConditions[oldValue.Value as HydroModel] = LoadingCondition.Value;
        }

        if (value.HasValue)
        {
            LoadingCondition = loadingConditions.TryGetValue(value.Value as HydroModel, out var lc)
                ? new Reference<LoadingCondition>(lc)
                : default;
        }
    }

    /// <summary>
    /// Reads the hydroModel field directly, without ResolveReference, unlike the other hydro model
    /// getters.
    /// </summary>
    public bool MorisonModelHasValue => hydroModel.HasValue && hydroModel.Value.HasMorisonModel();
    public bool UseParallel => ExecutionOption == ExecutionOption.Parallel;

    public override bool CanExecute()
    {
        // Any validation error on this concept blocks execution, whatever the base class allows.
        return !HasAnyErrors && base.CanExecute();
    }

    /// <summary>
    /// The output directory is cleaned only when new input files will be generated, so a run that
    /// only executes keeps its earlier files.
    /// </summary>
    public override bool ShouldCleanOutputDirectory()
    {
        return GenerateInputFiles;
    }

    protected override bool IsDeleteFilesBeforeExecution()
    {
        return GenerateInputFiles;
    }

    public IEnumerable<string> GetInputFiles()
    {
        // This concept reports no input files, data sources or plottable data sources.
        yield break;
    }

    public IEnumerable<string> GetOutputFiles()
    {
        // Lists only files directly inside the "output" subfolder, without recursion, and gives an
        // empty array when that folder does not exist yet.
        var outputFolder = Path.Combine(GetPhysicalPath(), "output");
        return Directory.Exists(outputFolder) 
            ? Directory.GetFiles(outputFolder) 
            : Array.Empty<string>();
    }

    public IEnumerable<DataSource> GetDataSources()
    {
        yield break;
    }

    public IEnumerable<DataSource> GetPlottableDataSources()
    {
        yield break;
    }

    private void SetRunOptions(bool value)
    {
        // Recomputes All after one of the eight flags changes. A false value always clears All. A
        // true value sets All when every flag is true, or keeps All if it was already true. The
        // second case lets the All setter switch the flags on one at a time without All dropping
        // back to false midway.
        bool[] areAllSet =
        [
            UnitMotionResponseTx, UnitMotionResponseTy, UnitMotionResponseTz,
            UnitMotionResponseRx, UnitMotionResponseRy, UnitMotionResponseRz,
            StaticAndUnitWaveResponse,
            UnitNodalResponse            
        ];
        // Writes the backing field rather than the All property, so the All setter's cascade into
        // the flags does not run again.
        all = value ? areAllSet.All(v => v) || all : false; 
        RaisePropertyChanged(nameof(All)); 
    }       
    
    public IExecutableCommand GetCommand()
    {
        // The concept directory is created before the command is built, since the command refers
        // to paths under it.
        CreateDirectory();

        // GenerateInputFiles and ExecuteConcept tell the helper whether to write the input files,
        // run the solver, or do both.
        return PrecomputeExecutionHelper.GetExecutionCommand(this, GenerateInputFiles, ExecuteConcept);
    }

    protected override IEnumerable<object> GetDependencies()
    {
        // The run depends only on the selected hydro model object.
        yield return HydroModel.Value;
    }

    protected override long ComputeInputHashCode()
    {
        // The hash is taken from the same options object the helper builds for the command, so any
        // option change marks the concept as changed.
        var options = PrecomputeExecutionHelper.GetPrecomputeOptions(this);
        // Starts at 17 * 23 = 391. Each term is added and the sum multiplied by 23, so the same
        // values in different fields give different hashes.
        var hash = 17L * 23;
        // A null path contributes 0 rather than throwing.
        hash = (hash + (options.FemPath?.GetHashCode(true).Int ?? 0)) * 23;
        hash = (hash + (options.InputPath?.GetHashCode(true).Int ?? 0)) * 23;
        hash = (hash + (options.OutputPath?.GetHashCode(true).Int ?? 0)) * 23;
        hash = (hash + (options.ExecutePath?.GetHashCode(true).Int ?? 0)) * 23;
        hash = (hash + options.ExcludeTanks.GetHashCode()) * 23;
        hash = (hash + options.IsParallel.GetHashCode()) * 23;
        hash = (hash + options.IsFormatted.GetHashCode()) * 23;
        // The combination depends on order: nodes [a, b] give (0 * 23 + a) * 23 + b = 23a + b,
        // while [b, a] give 23b + a. A null list contributes 0.
        hash = (hash + (options.Nodes?.Aggregate(0L, (acc, val) => acc * 23 + val.GetHashCode()) ?? 0)) * 23;
        hash = (hash + (options.SimaForcePath?.GetHashCode(true).Int ?? 0)) * 23;
        hash = (hash + (options.CrossSectionTypes?.Aggregate(0L, (acc, val) => acc * 23 + val.GetHashCode()) ?? 0)) * 23;
        // The selected references are mixed in after the helper's options; the loading condition
        // is added last with no final multiply.
        hash = (hash + StructuralElementModel.GetHashCode()) * 23;
        hash = (hash + HydroModel.GetHashCode()) * 23;
        return hash + LoadingCondition.GetHashCode();
    }
    
    public object GetCommandInput()
    {
        // The command takes no separate input object; everything it needs comes from GetCommand.
        return string.Empty;
    }    
    
    protected override void GetExecutionModel(out IExecutableTask task, out object context, bool throwException = true)
    {
        // Execution must go through GetCommand; the task-based model of the base class is not
        // supported here.
        throw new NotSupportedException("This concept should be executed by IExecutableByCommand.");
    }

    /// <summary>
    /// Nothing is recomputed on update; all derived values are computed when their properties are
    /// read.
    /// </summary>
    protected override void UpdateCore(CancellationToken ct) { }

    /// <summary>
    /// When a referenced object changes state, the matching reference is rebuilt from its Id. It is
    /// assigned through the property setter, so notifications and, for a hydro model, the
    /// loading-condition remapping all run. Sources of other types only reach the base handler.
    /// </summary>
    public override void OnReferenceStateChanged(WorkspaceObject source)
    {
        base.OnReferenceStateChanged(source);
        switch (source)
        {
            case HydroModel hydroModel:
                HydroModel = Reference<IHydroModel>.Parse(hydroModel.Id);
                break;
            case LoadingCondition loadingCondition:
                LoadingCondition = Reference<LoadingCondition>.Parse(loadingCondition.Id);
                break;
            case FrequencyDomainCondition frequencyDomainCondition:
                FrequencyDomainCondition = Reference<FrequencyDomainCondition>.Parse(frequencyDomainCondition.Id);
                break;
            case ElementModel structuralElementModel:
                StructuralElementModel = Reference<IElementModelConcept>.Parse(structuralElementModel.Id);
                break;
        }
    }

    [DataMember]
    [RequiredReference]
    [Scriptable]
    [ItemsSourceProperty(nameof(ElementModels))]
    public Reference<IElementModelConcept> StructuralElementModel
    {
        get    
        {
            // Resolves the stored reference lazily on each read before returning it.
            ResolveReference(ref structuralElementModel);
            return  structuralElementModel;
        }
        set    
        {
            SetReference(ref structuralElementModel, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(StructuralElementModel));
        }
    }

    [DataMember]
    [Scriptable]
    [RequiredReference]
    public Reference<IHydroModel> HydroModel
    {
        get
        {
            ResolveReference(ref hydroModel);
            return hydroModel;
        }
        set
        {
            // OnHydroModelChanged runs as part of this call, which swaps the remembered loading
            // condition.
            SetReferenceWithDependencies(
                ref hydroModel,
                value,
                nameof(HydroModel),
                PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate,
                OnHydroModelChanged
            );
            // These four properties are derived from the hydro model and hold no state that
            // notifies on its own, so their change is announced here.
            RaisePropertyChanged(nameof(LoadingConditions));
            RaisePropertyChanged(nameof(PanelModel));
            RaisePropertyChanged(nameof(MorisonModel));
            RaisePropertyChanged(nameof(MorisonModelHasValue));
        }
    }

    [DataMember]
    [Scriptable]
    [RequiredReference]
    [ItemsSourceProperty(nameof(LoadingConditions))]
    public Reference<LoadingCondition> LoadingCondition
    {
        get
        {
            ResolveReference(ref loadingCondition);
            return loadingCondition;
        }
        set
        {
            // Records the new choice under the current hydro model before the field changes, so
            // OnHydroModelChanged can restore it later.
            if (hydroModel.HasValue)
            {
                loadingConditions[hydroModel.Value as HydroModel] = value.Value;
            }
            SetReference(ref loadingCondition, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(LoadingCondition));
        }
    }

    [DataMember]
    [Scriptable]
    [RequiredReference]
    public Reference<FrequencyDomainCondition> FrequencyDomainCondition
    {
        get  
        {
            ResolveReference(ref frequencyDomainCondition);
            return frequencyDomainCondition;
        }
        set    
        {
            SetReference(ref frequencyDomainCondition, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(FrequencyDomainCondition));
        }
    }
    
    [Required]
    [XmlIgnore]
    public string PanelModel
    {
        get
        {
            ResolveReference(ref hydroModel);
            // Gives the panel model's name, or null when there is no hydro model or it has no
            // panel model.
            return !hydroModel.HasValue || !hydroModel.Value.HasPanelModel() ? null : ((HydroModel)hydroModel.Value).GetPanelModel()?.Name;
        }
    }
    [DataMember] [Scriptable]
    public bool UseExternalNodesFromMorison
    {
        get => useExternalNodesFromMorison;
        set => SetValue(ref useExternalNodesFromMorison, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(UseExternalNodesFromMorison));
    }
    
    [DataMember]
    [Scriptable]
    public AdditionalNodesSource AdditionalNodesSource
    {
        get => additionalNodesSource;
        set
        {
            SetValue(ref additionalNodesSource, value, PropertyChangedFlags.RequireUpdate | PropertyChangedFlags.DataChanged, nameof(AdditionalNodesSource));
            // Both flags are derived from additionalNodesSource, so the UI re-checks which file
            // input is visible and required.
            RaisePropertyChanged(nameof(FromBladedPosFile));
            RaisePropertyChanged(nameof(FromSimaFile));
        }
    }

    [VisibleBy(nameof(UseExternalNodesFromMorison))]
    [XmlIgnore]
    public string MorisonModel
    {
        get
        {
            ResolveReference(ref hydroModel);
            // Reading this property also refreshes the morisonModel field: it is cleared when no
            // Morison model exists, or else set to the hydro model's current one.
            if (!hydroModel.HasValue || !hydroModel.Value.HasMorisonModel())
            {
                morisonModel = default;
                return null;
            }
            var hydroModelValue = (HydroModel)hydroModel.Value;
            morisonModel = new Reference<MorisonModel>(hydroModelValue.GetMorisonModel());
            return morisonModel.Value.Name;       
        }
    }

    [XmlIgnore]
    public bool FromSimaFile => additionalNodesSource == AdditionalNodesSource.Sima;

    [DataMember]
    [RequiredIf(nameof(FromSimaFile))]
    [VisibleBy(nameof(FromSimaFile))]
    [InputFilePath("*.force")]
    [Scriptable]
    public string SimaForceFile
    {
        get => simaForceFile;
        // Stored relative to the workspace's physical path, which GetFileBasePath returns.
        set => SetValue(ref simaForceFile, GetRelativePath(value, GetFileBasePath()), nameof(SimaForceFile), PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate);
    }
    
    [XmlIgnore]
    public bool FromBladedPosFile => additionalNodesSource == AdditionalNodesSource.Bladed;

    [DataMember]
    [RequiredIf(nameof(FromBladedPosFile))]
    [VisibleBy(nameof(FromBladedPosFile))]
    [InputFilePath("*.pos")]
    [Scriptable]
    public string PosFile
    {
        get => posFile;
        // Stored relative to the workspace path in the same way as SimaForceFile.
        set => SetValue(ref posFile, GetRelativePath(value, GetFileBasePath()), nameof(PosFile), PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate);
    }

    [DataMember]
    [Scriptable]
    public bool GenerateInputFiles
    {
        get;
        // Uses the compiler-generated backing field through the field keyword; the default is
        // true, as for ExecuteConcept.
        set => SetValue(ref field, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(GenerateInputFiles));
    } = true;

    [DataMember]
    [Scriptable]
    public bool ExecuteConcept
    {
        get;
        set => SetValue(ref field, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(ExecuteConcept));
    } = true;
    
    [DataMember]
    [Scriptable]
    public OutputType OutputType
    {
        get;
        set => SetValue(ref field, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(OutputType));
    }
    
    [DataMember]
    [Scriptable]
    public ExecutionOption ExecutionOption
    {
        get;
        set
        {
            SetValue(ref field, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(ExecutionOption));
            // UseParallel is derived from this value and enables MaxProcesses.
            RaisePropertyChanged(nameof(UseParallel));
        }
    }
        
    [DataMember]
    [EnableBy(nameof(UseParallel))]
    [Scriptable]
    [Range(1, 8)]
    public int MaxProcesses
    {
        get
        {
            // A stored value below 1, such as 0 from old data, reads as 1 and is written back
            // without a notification. The code does not cap the upper end; only the Range
            // attribute states 8.
            if (field < 1)
            {
                field = 1;
            }
            return field;
        }
        set => SetValue(ref field, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(MaxProcesses));
    } = 4;

    /// <summary>
    /// Starts true, matching the default of all eight flags.
    /// </summary>
    private bool all = true;
    [DataMember]
    [EnableBy(nameof(RunOptionsEnabled))] 
    [Scriptable] 
    public bool All 
    {
        get => all; 
        set
        {
            // Nothing cascades when the value does not change. Otherwise each flag is set; each
            // flag's setter calls SetRunOptions, which keeps All consistent while the flags are
            // updated one by one.
            if(!SetValue(ref all, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(All)))
            {
                return;
            }
            RaisePropertyChanged(nameof(UnitMotionResponseRx));
            RaisePropertyChanged(nameof(UnitMotionResponseRy));
            RaisePropertyChanged(nameof(UnitMotionResponseRz));
            RaisePropertyChanged(nameof(UnitMotionResponseTx));
            RaisePropertyChanged(nameof(UnitMotionResponseTy));
            RaisePropertyChanged(nameof(UnitMotionResponseTz));
            RaisePropertyChanged(nameof(StaticAndUnitWaveResponse));
            RaisePropertyChanged(nameof(UnitNodalResponse));
            UnitMotionResponseRx = value;
            UnitMotionResponseRy = value;
            UnitMotionResponseRz = value;
            UnitMotionResponseTx = value;
            UnitMotionResponseTy = value;
            UnitMotionResponseTz = value;
            StaticAndUnitWaveResponse = value;
            UnitNodalResponse = value;
        }
    }

    private bool unitNodalResponse = true;
    [DataMember]
    [EnableBy(nameof(RunOptionsEnabled))] 
    [Scriptable]
    public bool UnitNodalResponse 
    { 
        get=> unitNodalResponse;
        set
        {
            // SetRunOptions runs only when the value actually changed. The same pattern is used
            // for the other seven flags.
            if (SetValue(ref unitNodalResponse, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(UnitNodalResponse)))
            {
                SetRunOptions(value); 
            }
        }
    }

    private bool staticAndUnitWaveResponse = true;
    [DataMember]
    [EnableBy(nameof(RunOptionsEnabled))] 
    [Scriptable] 
    public bool StaticAndUnitWaveResponse 
    {
        get => staticAndUnitWaveResponse; 
        set
        {
            if (SetValue(ref staticAndUnitWaveResponse, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(StaticAndUnitWaveResponse)))
            {
                SetRunOptions(value); 
            }
        }
    }

    private bool unitMotionResponseTx = true;
    [DataMember] 
    [EnableBy(nameof(RunOptionsEnabled))] 
    [Scriptable]
    public bool UnitMotionResponseTx 
    { 
        get => unitMotionResponseTx;
        set
        {
            if (SetValue(ref unitMotionResponseTx, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(UnitMotionResponseTx)))
            {
                SetRunOptions(value); 
            }
        }
    }

    private bool unitMotionResponseTy = true;
    [DataMember]
    [EnableBy(nameof(RunOptionsEnabled))] 
    [Scriptable] 
    public bool UnitMotionResponseTy 
    { 
        get => unitMotionResponseTy ; 
        set
        {
            if (SetValue(ref unitMotionResponseTy, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(UnitMotionResponseTy)))
            {
                SetRunOptions(value); 
            }
        }
    }

    private bool unitMotionResponseTz = true;
    [DataMember]
    [EnableBy(nameof(RunOptionsEnabled))] 
    [Scriptable] 
    public bool UnitMotionResponseTz 
    { 
        get => unitMotionResponseTz ;
        set
        {
            if (SetValue(ref unitMotionResponseTz, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(UnitMotionResponseTz)))
            {
                SetRunOptions(value); 
            }
        }
    }

    private bool unitMotionResponseRx = true;
    [DataMember]
    [EnableBy(nameof(RunOptionsEnabled))] 
    [Scriptable] 
    public bool UnitMotionResponseRx 
    { 
        get => unitMotionResponseRx ; 
        set
        {
            if (SetValue(ref unitMotionResponseRx, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(UnitMotionResponseRx)))
            {
                SetRunOptions(value); 
            }
        }
    }

    private bool unitMotionResponseRy = true;
    [DataMember]
    [EnableBy(nameof(RunOptionsEnabled))] 
    [Scriptable] 
    public bool UnitMotionResponseRy 
    { 
        get => unitMotionResponseRy ; 
        set
        {
            if (SetValue(ref unitMotionResponseRy, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(UnitMotionResponseRy)))
            {
                SetRunOptions(value); 
            }
        }
    }

    private bool unitMotionResponseRz = true;
    [DataMember]
    [EnableBy(nameof(RunOptionsEnabled))] 
    [Scriptable] 
    public bool UnitMotionResponseRz 
    { 
        get => unitMotionResponseRz ; 
        set
        {
            if (SetValue(ref unitMotionResponseRz, value, PropertyChangedFlags.DataChanged | PropertyChangedFlags.RequireUpdate, nameof(UnitMotionResponseRz)))
            {
                SetRunOptions(value); 
            }
        }
    }
       
    private string GetFileBasePath()
    {
        // Returns null when the concept is not attached to a workspace.
        return this.GetWorkspace()?.GetPhysicalPath();
    }
}
