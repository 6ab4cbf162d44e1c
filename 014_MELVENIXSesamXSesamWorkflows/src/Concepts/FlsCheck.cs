/*
 * Builds the commands for a fatigue check on one design load case, using either a screening or a
 * hotspot capacity model chosen by FatigueCheckType. GetCommand and GetSetupCommand follow the
 * same path: create a workspace context, then feed the model, check and execution configurations
 * into an FlsAnalysisSpecificationProvider, which returns the run command or the input-file setup
 * command. The model configuration reads the referenced structural analysis and its precompute, so
 * StructuralAnalysis must resolve first. When referenced objects change state, the stored
 * references are re-parsed from their ids.
 */
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;
using MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.ExecutionModel;
using MELVENIX.SesamX.SesamWorkflows.Enums;
using MELVENIX.SesamX.SesamWorkflows.Utilities;
using GALDALOR.Commons.ModelCore;
using GALDALOR.HydroD.Analysis;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using System.Runtime.Serialization;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts
{
    /// <summary>
    /// Represents an activity used to request fatigue analysis.
    /// </summary>
    [RequiredParent(typeof(AnalysesFolder), typeof(CompositeActivity))]
    [ExecutionRequiresLicence("WIND")]
    public class FlsCheck : LimitStateCheckBase
    {
        private Reference<CapacityModel> screeningModel;
        private Reference<CapacityModel> hotspotModel;
        private Reference<StructuralAnalysis> _StructuralAnalysis;
        private FatigueCheckType _FatigueCheckType;
        private string _ScreeningJnlFile;
        private string _HotspotJnlFile;

        /// <summary>
        /// Execute is the key of the registered action. ExecutionFaultedMessage is localized and
        /// passed to the execution options as the failure text.
        /// </summary>
        public enum LocalizationKeys
        {
            Execute,
            ExecutionFaultedMessage
        }

        /// <summary>
        /// Runs once per type. The Execute action is offered only when CanExecute holds and the
        /// check's parent is not a Workflow.
        /// </summary>
        static FlsCheck()
        {
            ConceptAction.Register<FlsCheck>(LocalizationKeys.Execute, x => x.ExecuteAsync(), x => x.CanExecute() && !(x.GetParent() is Workflow), invokeable: true, autoResolveInteractions: true);
        }

        // Default constructor used by dependency injection
        public FlsCheck()
        {
        }

        // Constructor used when creating a new instance in code.
        public FlsCheck(CompositeConcept parent, string name) : base(parent, name)
        {
        }

        /// <summary>
        /// Exposes this class's StructuralAnalysis reference to the base class under its generic
        /// name.
        /// </summary>
        protected override Reference<StructuralAnalysis> StructuralAnalysisReference => StructuralAnalysis;
        /// Returns the command that can call and validate
        public override IExecutableCommand GetCommand()
        {
            // Returns no command, rather than throwing, when validation errors exist or when the
            // active capacity model has no element model.
            if (HasAnyErrors) return null;

            // Create a directory if we are executing standalone.
            if (!(GetParent() is Workflow))
                CreateDirectory();

            // Picks the screening or hotspot model through GetActiveCapacityModel. If the model or
            // its element model is missing, the method returns null, but a standalone call has
            // already created the directory by then.
            var flsModel = GetActiveCapacityModel().Value;
            if (flsModel?.ElementModel.Value is null)
            {
                return null;
            }

            // A single context supplies the path builder, the design load case and the optional
            // load transfer analysis to both the provider and the DLC parameters.
            var workspaceContext = CreateWorkspaceContext();

            var specificationProvider = CreateSpecificationProvider(
                workspaceContext.PathBuilder,
                GetActiveCapacityModel(),
                workspaceContext.Dlc,
                workspaceContext.LoadTransfer);

            return specificationProvider.CreateFlsCommand(
                CreateDlcParameters(workspaceContext.Dlc, workspaceContext.PathBuilder),
                CreateExecutionOptions(this.GetLocalizedString(LocalizationKeys.ExecutionFaultedMessage)));
        }

        /// Returns the setup command that creates input files
        public override IExecutableCommand GetSetupCommand()
        {
            // Unlike GetCommand, this neither creates a directory nor checks the element model. It
            // returns null when GenerateInputFiles is false.
            if (!GenerateInputFiles || HasAnyErrors) return null;
            var workspaceContext = CreateWorkspaceContext();
            var model = GetActiveCapacityModel();

            var specificationProvider = CreateSpecificationProvider(
                workspaceContext.PathBuilder,
                model,
                workspaceContext.Dlc,
                workspaceContext.LoadTransfer);

            // Resolved the same way as in CreateDlcParameters, so setup and run point at the same
            // coupled-analysis folder.
            string coupledAnalysisFolder = ResolveCoupledAnalysisFolder(workspaceContext.Dlc, workspaceContext.PathBuilder);
            string coupledAnalysisFileName = workspaceContext.Dlc.CoupledAnalysisFileName;
            return specificationProvider.CreateFlsSetupCommand(coupledAnalysisFolder, coupledAnalysisFileName);
        }

        /// <summary>
        /// Keeps stored references current when a referenced object changes. A structural analysis
        /// goes through the StructuralAnalysis setter and its allowance check. A capacity model is
        /// re-parsed directly into whichever of the hotspot and screening fields carry its id
        /// (both, if one model serves as both), and no change notification is raised.
        /// </summary>
        public override void OnReferenceStateChanged(WorkspaceObject source)
        {
            base.OnReferenceStateChanged(source);
            switch (source)
            {
                case StructuralAnalysis structuralAnalysis:
                    StructuralAnalysis = Reference<StructuralAnalysis>.Parse(structuralAnalysis.Id);
                    break;
                case CapacityModel capacityModel:
                    if (capacityModel.Id == hotspotModel.Id)
                    {
                        hotspotModel = Reference<CapacityModel>.Parse(capacityModel.Id);
                    }
                    if (capacityModel.Id == screeningModel.Id)
                    {
                        screeningModel = Reference<CapacityModel>.Parse(capacityModel.Id);
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies the case's values into run parameters. StartTime and StopTime are plain doubles
        /// converted to double?, so they are never null here, while the load factors and
        /// probability may be null.
        /// </summary>
        private static FlsDlcAnalysisParameters CreateDlcParameters(DesignLoadCase dlc, PathBuilder pathBuilder)
        {
            string coupledAnalysisFolder = ResolveCoupledAnalysisFolder(dlc, pathBuilder);
            string coupledAnalysisFileName = dlc.CoupledAnalysisFileName;
            string dlcName = dlc.Name;
            var permanentLoadFactor = dlc.PermanentLoadFactor;
            var environmentalLoadFactor = dlc.EnvironmentalLoadFactor;
            var probabilityOccurrence = dlc.ProbabilityOccurrence;
            var startTime = dlc.StartTime as double?;
            var stopTime = dlc.StopTime as double?;

            return new FlsDlcAnalysisParameters(
                coupledAnalysisFolder, coupledAnalysisFileName, dlcName, permanentLoadFactor,
                environmentalLoadFactor, probabilityOccurrence, null, stopTime, startTime);
        }

        /// <summary>
        /// Hotspot selects hotspotModel; every other FatigueCheckType value, Screening included,
        /// selects screeningModel.
        /// </summary>
        private Reference<CapacityModel> GetActiveCapacityModel()
        {
            return FatigueCheckType != FatigueCheckType.Hotspot ? screeningModel : hotspotModel;
        }

        /// <summary>
        /// Builds the model, check and execution configurations from the same path builder, model,
        /// case and load transfer, and passes all three to the provider.
        /// </summary>
        private FlsAnalysisSpecificationProvider CreateSpecificationProvider(PathBuilder pathBuilder, Reference<CapacityModel> model, DesignLoadCase dlc, LoadTransferAnalysis loadTransfer)
        {
            var modelConfiguration = CreateModelConfiguration(pathBuilder, model, loadTransfer);

            var checkConfiguration = CreateCheckConfiguration(pathBuilder);

            var analysisConfig = CreateExecutionConfiguration(dlc, loadTransfer);

            return new FlsAnalysisSpecificationProvider(modelConfiguration, checkConfiguration, analysisConfig);
        }

        /// <summary>
        /// Both file paths are built from the path builder's root. The element model's file name is
        /// appended to that root. The precompute output directory is first made relative to the
        /// root and then appended to it.
        /// </summary>
        private FlsModelConfiguration CreateModelConfiguration(PathBuilder pathBuilder, Reference<CapacityModel> model, LoadTransferAnalysis loadTransfer)
        {
            var structuralAnalysis = StructuralAnalysis.Value;
            var precompute = structuralAnalysis.Precompute.Value;
            var analysisFilesDirectory = pathBuilder.ToPath();
            var struOutputDirectory = GetStruOutputFolder(structuralAnalysis, loadTransfer);

            // mdly path from capacity model
            var mdlyPath = pathBuilder.Combine(model.Value?.ElementModel.Value?.FileName).ToPath();

            // macro file path
            var macroFilePath = pathBuilder.Combine(PathUtilities.GetRelativePath(analysisFilesDirectory, precompute.GetOutputDirectoryPath())).ToPath();

            // The last argument only indicates whether a WasimSolveAnalysis is set; it passes none
            // of its contents.
            return new FlsModelConfiguration(
                mdlyPath,
                model.Value.ElementModel.Value.GetTopLevelSuperElementNumber(),
                macroFilePath,
                precompute.OutputType,
                analysisFilesDirectory,
                struOutputDirectory,
                structuralAnalysis.CoupledAnalysisType,
                structuralAnalysis.UseBinFilesForReconstruction,
                structuralAnalysis.WasimSolveAnalysis.HasValue
            );
        }

        /// <summary>
        /// Screening and hotspot paths are both passed, whatever the type. Journal paths go through
        /// ResolvePath because their setters store them as relative paths, and a missing capacity
        /// model passes a null file name to Combine.
        /// </summary>
        private FlsCheckConfiguration CreateCheckConfiguration(PathBuilder pathBuilder)
        {
            return new FlsCheckConfiguration(
                FatigueCheckType,
                ResolvePath(ScreeningJnlFile, pathBuilder),
                pathBuilder.Combine(screeningModel.Value?.CapacityModelFileName).ToPath(),
                ResolvePath(HotspotJnlFile, pathBuilder),
                pathBuilder.Combine(hotspotModel.Value?.CapacityModelFileName).ToPath()
            );
        }

        /// <summary>
        /// Reconstruction is on only for the ResponseReconstruction option. The time step comes
        /// from the load transfer when one exists, otherwise from the WasimSolveAnalysis time step,
        /// and StruSteps is null when there is no load transfer. Each case gets its own working
        /// directory, named from the case name.
        /// </summary>
        private AnalysisExecutionConfiguration CreateExecutionConfiguration(DesignLoadCase dlc, LoadTransferAnalysis loadTransfer)
        {
            var structuralAnalysis = this.StructuralAnalysis.Value;

            return new AnalysisExecutionConfiguration(
                structuralAnalysis.Options == StructuralAnalysisType.ResponseReconstruction,
                structuralAnalysis.GenerateResultsInterfaceFile,
                GetDesignLoadCaseWorkingDirectory(dlc.Name), DegreeOfParallelism,
                structuralAnalysis.IncludeDriftMotionCorrection,
                loadTransfer?.Step.Value ?? structuralAnalysis.WasimSolveAnalysis.Value?.TimeStep.Value,
                loadTransfer?.StruSteps
            );
        }

        /// <summary>
        /// The getter resolves the stored reference before returning it. The setter drops a value
        /// rejected by IsStructuralAnalysisAllowed without any error, leaving the old reference in
        /// place.
        /// </summary>
        [DataMember]
        [RequiredReference]
        [Scriptable(true)]
        [ItemsSourceProperty("StructuralAnalyses")]
        public Reference<StructuralAnalysis> StructuralAnalysis
        {
            get
            {
                ResolveReference(ref _StructuralAnalysis);
                return _StructuralAnalysis;
            }

            set
            {
                if (IsStructuralAnalysisAllowed(value))
                {
                    SetReference(ref _StructuralAnalysis, value, PropertyChangedFlags.Changed, nameof(StructuralAnalysis));
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        public FatigueCheckType FatigueCheckType
        {
            get
            {
                return _FatigueCheckType;
            }

            // ScreeningModel and HotspotModel are re-announced on every assignment, even an
            // unchanged one, because their visibility and requirement depend on the type.
            set
            {
                SetValue(ref _FatigueCheckType, value, PropertyChangedFlags.Changed, nameof(FatigueCheckType));
                RaisePropertyChanged(nameof(ScreeningModel));
                RaisePropertyChanged(nameof(HotspotModel));
            }
        }

        /// <summary>
        /// Shown and required only for Screening. The getter resolves the reference lazily, as
        /// HotspotModel does for Hotspot.
        /// </summary>
        [DataMember]
        [VisibleBy(nameof(FatigueCheckType), FatigueCheckType.Screening)]
        [RequiredReference(nameof(FatigueCheckType), FatigueCheckType.Screening)]
        [Scriptable(true)]
        public Reference<CapacityModel> ScreeningModel
        {
            get
            {
                ResolveReference(ref screeningModel);
                return screeningModel;
            }

            set
            {
                SetReference(ref screeningModel, value, PropertyChangedFlags.Changed, nameof(ScreeningModel));
            }
        }

        [DataMember]
        [VisibleBy(nameof(FatigueCheckType), FatigueCheckType.Hotspot)]
        [RequiredReference(nameof(FatigueCheckType), FatigueCheckType.Hotspot)]
        [Scriptable(true)]
        public Reference<CapacityModel> HotspotModel
        {
            get
            {
                ResolveReference(ref hotspotModel);
                return hotspotModel;
            }

            set
            {
                SetReference(ref hotspotModel, value, PropertyChangedFlags.Changed, nameof(HotspotModel));
            }
        }

        [DataMember]
        [InputFilePath(null, "All files|*.JNL")]
        [VisibleBy(nameof(FatigueCheckType), FatigueCheckType.Screening)]
        [Scriptable(true)]
        public string ScreeningJnlFile
        {
            get
            {
                return _ScreeningJnlFile;
            }

            // Stored relative to GetBaseFilePath and resolved back through ResolvePath when the
            // check configuration is built. HotspotJnlFile follows the same rule.
            set
            {
                var relativePath = GetRelativePath(value, GetBaseFilePath());
                SetValue(ref _ScreeningJnlFile, relativePath, PropertyChangedFlags.Changed, nameof(ScreeningJnlFile));
            }
        }

        [DataMember]
        [InputFilePath(null, "All files|*.JNL")]
        [VisibleBy(nameof(FatigueCheckType), FatigueCheckType.Hotspot)]
        [Scriptable(true)]
        public string HotspotJnlFile
        {
            get
            {
                return _HotspotJnlFile;
            }

            set
            {
                var relativePath = GetRelativePath(value, GetBaseFilePath());
                SetValue(ref _HotspotJnlFile, relativePath, PropertyChangedFlags.Changed, nameof(HotspotJnlFile));
            }
        }
    }
}
