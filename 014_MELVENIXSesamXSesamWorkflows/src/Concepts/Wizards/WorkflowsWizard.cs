/*
 * Builds the ordered steps of a guided analysis setup and supplies the callback that each step
 * runs. CreateWizardModel fills in localized tooltips and hands the model to CreateSteps.
 * CreateSteps reads AnalysisType, StructuralAnalysisType and IncludeMorisonLoads to decide which
 * steps appear. Most callbacks create their step's concept through CreateConcept and then link it
 * to concepts made by other steps. They find those concepts by taking the first step in the model
 * whose ConceptType matches, so a link is made only if that step's concept exists when the
 * callback runs. The final callbacks start the precompute and the generated run without waiting
 * for them to finish.
 */
using MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results;
using MELVENIX.SesamX.SesamWorkflows.Enums;
using GALDALOR.Commons.ModelCore;
using GALDALOR.HydroD.Analysis;
using GALDALOR.HydroD.Analysis.Wasim;
using GALDALOR.HydroD.HydroModeling;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Threading.Tasks;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Wizards;

/// <summary>
/// A wizard with conditional enabling (actions) that sets up the analysis workflow.
/// </summary>
[RequiredParent(typeof(WizardsFolder))]
[ExecutionRequiresLicence("WIND")]
public class WorkflowsWizard : WizardBase
{
    /// <summary>
    /// Keys for localized strings.
    /// </summary>
    private enum LocalizationKeys
    {
        /// <summary>
        /// Localization key for "Precompute".
        /// </summary>
        Precompute,

        /// <summary>
        /// Localization key for "Design Load Cases Table".
        /// </summary>
        DesignLoadCasesTable,

        /// <summary>
        /// Localization key for "Workflow".
        /// </summary>
        Workflow,

        /// <summary>
        /// Localization key for "Wasim Solve Analysis".
        /// </summary>
        WasimSolveAnalysis,

        /// <summary>
        /// Localization key for "Load Transfer Analysis".
        /// </summary>
        LoadTransferAnalysis,

        /// <summary>
        /// Localization key for "Structural Analysis".
        /// </summary>
        StructuralAnalysis,

        /// <summary>
        /// Localization key for "Capacity Model".
        /// </summary>
        CapacityModel,

        /// <summary>
        /// Localization key for "ULS Check".
        /// </summary>
        UlsCheck,

        /// <summary>
        /// Localization key for "FLS Check".
        /// </summary>
        FlsCheck,

        /// <summary>
        /// Localization key for "Generate Runs".
        /// </summary>
        GenerateRuns,

        /// <summary>
        /// Localization key for "Execute Precompute".
        /// </summary>
        ExecutePrecompute,

        /// <summary>
        /// Localization key for "Execute Runs".
        /// </summary>
        ExecuteRuns,

        /// <summary>
        /// Localization key for "FLS Results Accumulation".
        /// </summary>
        FlsResultsAccumulation,

        /// <summary>
        /// Localization key for the wizard's tooltip.
        /// </summary>
        ToolTip,

        /// <summary>
        /// Localization key for the wizard's move backward action tooltip.
        /// </summary>
        MoveBackwardToolTip,

        /// <summary>
        /// Localization key for the wizard's move forward action tooltip.
        /// </summary>
        MoveForwardToolTip,

        /// <summary>
        /// Localization key for the wizard's concept action tooltip.
        /// </summary>
        ConceptActionToolTip
    }

    /// <summary>
    /// Backing fields for the scriptable properties at the end of the class. In the shown code they
    /// are written only through SetValue in those setters, which also raises the Layout change
    /// flag.
    /// </summary>
    private AnalysisType analysisType;

    private StructuralAnalysisType structuralAnalysisType;
    private bool includeMorisonLoads;

    private bool morisonModelEnabled;

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowsWizard"/> class.
    /// </summary>
    public WorkflowsWizard()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowsWizard"/> class.
    /// </summary>
    /// <param name="parent">Parent <see cref="CompositeConcept"/></param>
    /// <param name="name">The name of this <see cref="WorkflowsWizard"/></param>
    public WorkflowsWizard(CompositeConcept? parent, string? name)
        : base(parent, name)
    {
    }

    /// <inheritdoc />
    protected override void OnAttachedOverride()
    {
        // The base attach logic runs before the wizard model is refreshed, so the refresh sees the
        // concept in its attached state.
        base.OnAttachedOverride();

         UpdateWizardModel();

    }

    /// <summary>
    /// Builds a new model each time it is called. CreateSteps reads the current property values, so
    /// the step list matches the settings at the moment of the call, not when the wizard was
    /// created.
    /// </summary>
    public override WizardModel CreateWizardModel()
    {
        WizardModel wm;
        wm = new WizardModel
        {
            Name = this.Name,
            ToolTip = this.GetLocalizedString(LocalizationKeys.ToolTip),
            MoveBackwardToolTip = this.GetLocalizedString(LocalizationKeys.MoveBackwardToolTip),
            MoveForwardToolTip = this.GetLocalizedString(LocalizationKeys.MoveForwardToolTip),
            ConceptActionToolTip = this.GetLocalizedString(LocalizationKeys.ConceptActionToolTip),
        };
        // Steps are added after the tooltips are set, and they go into the WizardSteps list that
        // the new model already holds.
        CreateSteps(wm);
        
        return wm;
    }

    /// <summary>
    /// The steps for the hydrodynamic analysis workflow.
    /// </summary>
    /// <param name="model">The model to create steps in.</param>
    public void CreateSteps(WizardModel model)
    {
        // Each later lookup by ConceptType returns the first matching step in this list, so the
        // order of the Add calls below is part of how the concepts get linked.
        var wizardSteps = model.WizardSteps;

        // Precompute, DesignLoadCasesTable and Workflow come first, under the analyses folder.
        // Later callbacks read the concepts of these steps, for example the Workflow callback
        // reads the load case table.
        wizardSteps.Add(new WizardStep(typeof(Precompute),
                                       typeof(AnalysesFolder),
                                       GetActionName(typeof(Precompute)),
                                       this.GetLocalizedString(LocalizationKeys.Precompute),
                                       true,
                                       this.CreateConcept));
        wizardSteps.Add(new WizardStep(typeof(DesignLoadCasesTable),
                                       typeof(AnalysesFolder),
                                       GetActionName(typeof(DesignLoadCasesTable)),
                                       this.GetLocalizedString(LocalizationKeys.DesignLoadCasesTable),
                                       true,
                                       this.CreateConcept));
        // Uses CreateWorkflow rather than the plain CreateConcept, so the new workflow also gets
        // the load case table from the step above.
        wizardSteps.Add(new WizardStep(typeof(Workflow),
                                       typeof(AnalysesFolder),
                                       GetActionName(typeof(Workflow)),
                                       this.GetLocalizedString(LocalizationKeys.Workflow),
                                       true,
                                       this.CreateWorkflow));

        // Wasim and load transfer steps appear only when both flags hold, which means
        // StructuralAnalysisType must be ResponseReconstruction. With IncludeMorisonLoads true but
        // another analysis type, no Wasim step exists, and the structural analysis gets no
        // WasimSolveAnalysis reference.
        if (IncludeMorisonLoads && AreMorisonLoadsEnabled)
        {
            CreateMorisonLoadsSteps(wizardSteps);
        }

        // The structural analysis step is placed after the optional Wasim steps, and its callback
        // looks up both the Precompute step and a WasimSolveAnalysis step.
        wizardSteps.Add(new WizardStep(typeof(StructuralAnalysis),
                                       typeof(Workflow),
                                       GetActionName(typeof(StructuralAnalysis)),
                                       this.GetLocalizedString(LocalizationKeys.StructuralAnalysis),
                                       true,
                                       this.CreateStructuralAnalysis));
        
        // The capacity model is created under the models folder. Only the ULS branch below links
        // to it.
        wizardSteps.Add(new WizardStep(typeof(CapacityModel),
                                       typeof(ModelsFolder),
                                       GetActionName(typeof(CapacityModel)),
                                       this.GetLocalizedString(LocalizationKeys.CapacityModel),
                                       true,
                                       this.CreateConcept));
        
        // Only FLS selects the fatigue check. Every other AnalysisType value falls through to
        // UlsCheck. Worked count: FLS with Morison loads gives 12 steps, while ULS without them
        // gives 9.
        if(AnalysisType == AnalysisType.FLS)
        {
            wizardSteps.Add(new WizardStep(typeof(FlsCheck),
                                           typeof(Workflow),
                                           GetActionName(typeof(FlsCheck)),
                                           this.GetLocalizedString(LocalizationKeys.FlsCheck),
                                           true,
                                           this.CreateFlsCheck));
        }
        else
        {
            wizardSteps.Add(new WizardStep(typeof(UlsCheck),
                                           typeof(Workflow),
                                           GetActionName(typeof(UlsCheck)),
                                           this.GetLocalizedString(LocalizationKeys.UlsCheck),
                                           true,
                                           this.CreateUlsCheck));
           
        }

        // Three steps share the Run concept type. Lookups by typeof(Run) always find this first
        // one, so the execute and accumulation callbacks use the run that GenerateRuns stores
        // here.
        wizardSteps.Add(new WizardStep(typeof(Run),
                                       typeof(Workflow),
                                       this.GetLocalizedString(LocalizationKeys.GenerateRuns),
                                       this.GetLocalizedString(LocalizationKeys.GenerateRuns),
                                       true,
                                       this.GenerateRuns));
        
        
        // The two execute steps pass false where the creating steps pass true. Their callbacks
        // create nothing of their own and act on concepts held by earlier steps.
        wizardSteps.Add(new WizardStep(typeof(Run),
                                       typeof(Workflow),
                                       this.GetLocalizedString(LocalizationKeys.ExecutePrecompute),
                                       this.GetLocalizedString(LocalizationKeys.ExecutePrecompute),
                                       false,
                                       this.ExecutePrecompute));
        wizardSteps.Add(new WizardStep(typeof(Run),
                                       typeof(Workflow),
                                       this.GetLocalizedString(LocalizationKeys.ExecuteRuns),
                                       this.GetLocalizedString(LocalizationKeys.ExecuteRuns),
                                       false,
                                       this.ExecuteRuns));

        // Result accumulation is added last and only for FLS, after the Run steps it reads from.
        if (this.AnalysisType == AnalysisType.FLS)
        {
            wizardSteps.Add(new WizardStep(typeof(FlsResultsAccumulation),
                                           typeof(AnalysesFolder),
                                           GetActionName(typeof(FlsResultsAccumulation)),
                                           this.GetLocalizedString(LocalizationKeys.FlsResultsAccumulation),
                                           true,
                                           this.CreateFlsResultsAccumulation));
        }
    }

    /// <summary>
    /// The load transfer step names WasimSolveAnalysis as its parent type and comes right after the
    /// Wasim step, whose concept it requires.
    /// </summary>
    private void CreateMorisonLoadsSteps(List<WizardStep> wizardSteps)
    {
        wizardSteps.Add(new WizardStep(typeof(WasimSolveAnalysis),
                                     typeof(Workflow),
                                     this.GetLocalizedString(LocalizationKeys.WasimSolveAnalysis),
                                     this.GetLocalizedString(LocalizationKeys.WasimSolveAnalysis),
                                     true,
                                     this.CreateMorisonOnly));

        wizardSteps.Add(new WizardStep(typeof(LoadTransferAnalysis),
                                      typeof(WasimSolveAnalysis),
                                      this.GetLocalizedString(LocalizationKeys.LoadTransferAnalysis),
                                      this.GetLocalizedString(LocalizationKeys.LoadTransferAnalysis),
                                      true,
                                      this.CreateLoadTransferAnalysis));
    }

    /// <summary>
    /// Creates a <see cref="Workflow"/>.
    /// </summary>
    /// <param name="wm">The <see cref="WizardModel"/> to use.</param>
    /// <param name="wizardStep">The <see cref="WizardStep"/> to create a concept from.</param>
    /// <param name="selectedConcept">The selected <see cref="Concept"/> when the wizard was activated, or maybe <c>null</c>.</param>
    public void CreateWorkflow(WizardModel wm, WizardStep wizardStep, Concept? selectedConcept)
    {
        CreateConcept(wm, wizardStep, selectedConcept);

        // After the base creation the step's concept is read back. When no Workflow came out of
        // it, the method stops without linking anything.
        Workflow wf = (Workflow)wizardStep.Concept!;
        if (wf == null)
        {
            return;
        }

        // The load case table is taken from the first DesignLoadCasesTable step, which CreateSteps
        // adds before the Workflow step. If that step holds no concept, the workflow is left
        // without a table.
        DesignLoadCasesTable dlct = (DesignLoadCasesTable)(wm.WizardSteps.FirstOrDefault(s => s.ConceptType == typeof(DesignLoadCasesTable))?.Concept!)!;

        if (dlct == null)
        {
            return;
        }

        wf.DlcTables.Add(dlct);
    }
    
    private void CreateMorisonOnly(WizardModel wm, WizardStep wizardStep)
    {
        CreateConcept(wm, wizardStep, null);

        

        // The Wasim analysis is renamed, marked as part of the workflow and set to SIMA_HYDRO with
        // wave loads only.
        WasimSolveAnalysis wm2Analysis = (WasimSolveAnalysis)wizardStep.Concept!;
        if (wm2Analysis == null)
        {
            return;
        }
        wm2Analysis.Name = "MorisonOnly";

        wm2Analysis.IsCheckedInWorkflow = true;
        wm2Analysis.SimulationAnalysisType = WasimAnalysisOptions.SimulationAnalysisType.SIMA_HYDRO;
        wm2Analysis.LoadCalculationType = WasimAnalysisOptions.LoadCalculationType.WAVE_LOADS;

        // The hydro model is copied from the Precompute step only when that step holds a
        // Precompute whose HydroModel has a value. Otherwise ReferencedHydroModel stays as
        // CreateConcept left it.
        WizardStep? precomputeStep = wm.WizardSteps.FirstOrDefault(s => s.ConceptType == typeof(Precompute));
        if (precomputeStep != null) 
        {
            if (precomputeStep.Concept!.Value is Precompute precompute)
            {
                if (precompute.HydroModel.HasValue)
                {
                    wm2Analysis.ReferencedHydroModel = new Reference<HydroModel>(precompute.HydroModel.Value);
                }
            }
        }
    }

    private void CreateLoadTransferAnalysis(WizardModel wm, WizardStep wizardStep)
    {
        // A load transfer analysis needs the Wasim concept. Without it the step is marked as not
        // creating a concept and a trace message is written instead of building an orphan.
        var morisonStep = wm.WizardSteps.FirstOrDefault(s => s.ConceptType == typeof(WasimSolveAnalysis));
        if(morisonStep == null || !(morisonStep.Concept.Value is WasimSolveAnalysis))
        {
            wizardStep.IsCreateConcept = false;
            Trace.WriteLine("Cannot create Load Transfer Analysis without Wasim Solve Analysis.");
            return;
        }

        // The flag is set back to true explicitly, so an earlier failed attempt does not leave the
        // step disabled once the Wasim concept exists.
        wizardStep.IsCreateConcept = true;
        CreateConcept(wm, wizardStep, null);

    }

    /// <summary>
    /// Creates a <see cref="StructuralAnalysis"/>.
    /// </summary>
    /// <param name="wm">The <see cref="WizardModel"/> to use.</param>
    /// <param name="wizardStep">The <see cref="WizardStep"/> to create a concept from.</param>
    public void CreateStructuralAnalysis(WizardModel wm, WizardStep wizardStep)
    {
        CreateConcept(wm, wizardStep, null);

        StructuralAnalysis sa = (StructuralAnalysis)wizardStep.Concept!;
        if (sa == null)
        {
            return;
        }

        // Both links are optional. The structural analysis gets a Precompute reference and a
        // WasimSolveAnalysis reference only when the matching steps hold concepts of those types.
        WizardStep? precomputeStep = wm.WizardSteps.FirstOrDefault(s => s.ConceptType == typeof(Precompute));
        if(precomputeStep != null)
        {
            if (precomputeStep.Concept!.Value is Precompute precomputeConcept)
            {
                sa.Precompute = new Reference<Precompute>(precomputeConcept);
            }
        }

        WizardStep? wasimStep = wm.WizardSteps.FirstOrDefault(s => s.ConceptType == typeof(WasimSolveAnalysis));
        if(wasimStep != null)
        {
            if(wasimStep.Concept!.Value is WasimSolveAnalysis wasimSolveAnalysis)
            {
                sa.WasimSolveAnalysis = new Reference<WasimSolveAnalysis>(wasimSolveAnalysis);
            }
        }
    }
    
    /// <summary>
    /// Creates a <see cref="UlsCheck"/> task.
    /// </summary>
    /// <param name="wm">The <see cref="WizardModel"/> to use.</param>
    /// <param name="wizardStep">The <see cref="WizardStep"/> to create a concept from.</param>
    public void CreateUlsCheck(WizardModel wm, WizardStep wizardStep)
    {
        CreateConcept(wm, wizardStep, null);

        // If the step's concept is not a UlsCheck, the method returns before any links are made.
        if (wizardStep.Concept!.Value is not UlsCheck ulsCheck)
        {
            return;
        }
        // The ULS check is linked to the structural analysis and the capacity model, each only
        // when its step holds the expected concept type.
        WizardStep? structStep = wm.WizardSteps.FirstOrDefault(s => s.ConceptType == typeof(StructuralAnalysis));
        if (structStep != null)
        {
            if (structStep.Concept!.Value is StructuralAnalysis structuralAnalysis)
            {
                ulsCheck.StructuralAnalysis = new Reference<StructuralAnalysis>(structuralAnalysis);
            }
        }

        WizardStep? capModelStep = wm.WizardSteps.FirstOrDefault(s => s.ConceptType == typeof(CapacityModel));
        if (capModelStep != null)
        {
            if (capModelStep.Concept!.Value is CapacityModel capacityModel)
            {
                ulsCheck.CapacityModel = new Reference<CapacityModel>(capacityModel);
            }
        }
    }

    /// <summary>
    /// Creates an <see cref="FlsCheck"/> task.
    /// </summary>
    /// <param name="wm">The <see cref="WizardModel"/> to use.</param>
    /// <param name="wizardStep">The <see cref="WizardStep"/> to create a concept from.</param>
    public void CreateFlsCheck(WizardModel wm, WizardStep wizardStep)
    {
        CreateConcept(wm, wizardStep, null);

        if (wizardStep.Concept!.Value is not FlsCheck flsCheck)
        {
            return;
        }
        // Unlike the ULS check, the fatigue check is linked only to the structural analysis and
        // never to the capacity model.
        WizardStep? structStep = wm.WizardSteps.FirstOrDefault(s => s.ConceptType == typeof(StructuralAnalysis));
        if (structStep != null)
        {
            if (structStep.Concept!.Value is StructuralAnalysis structuralAnalysis)
            {
                flsCheck.StructuralAnalysis = new Reference<StructuralAnalysis>(structuralAnalysis);
            }
        }
    }

    /// <summary>
    /// Creates an <see cref="FlsResultsAccumulation"/> task.
    /// </summary>
    /// <param name="wm">The <see cref="WizardModel"/> to use.</param>
    /// <param name="wizardStep">The <see cref="WizardStep"/> to create a concept from.</param>
    public void CreateFlsResultsAccumulation(WizardModel wm, WizardStep wizardStep)
    {
        CreateConcept(wm, wizardStep, null);

        if (wizardStep.Concept!.Value is not FlsResultsAccumulation flsResultsAccumulation)
        {
            return;
        }
        // The first Run step is the Generate Runs step, so the accumulation receives the single
        // run stored there.
        WizardStep? runStep = wm.WizardSteps.FirstOrDefault(s => s.ConceptType == typeof(Run));
        if (runStep != null)
        {
            if (runStep.Concept!.Value is Run runConcept)
            {
                flsResultsAccumulation.Runs.Add((Run)new Reference<Run>(runConcept));
            }
        }
    }

    private void GenerateRuns(WizardModel wm, WizardStep wizardStep)
    {
        // With no Workflow concept the call yields an empty list instead of null, so the step is
        // then marked as creating no concept.
        var generatedRuns = GetWorkflowConcept(wm)?.GenerateRuns() ?? new List<Run>();

        if (generatedRuns.Any())
        {
            // Only the first generated run is kept on the step. Any further runs that the workflow
            // returned are not attached here.
            wizardStep.Concept = generatedRuns.First();
        }
        else
        {
            wizardStep.IsCreateConcept = false;
        }
    }

    private Workflow? GetWorkflowConcept(WizardModel wm)
    {
        // Finds the first Workflow step and returns its concept only if it really is a Workflow.
        // Otherwise it returns null.
        var WorkflowStep = wm.WizardSteps.FirstOrDefault(s => s.ConceptType == typeof(Workflow));

        if (WorkflowStep is not null)
        {
            if (WorkflowStep.Concept.Value is Workflow workflow)
            {
                return workflow;
            }
        }

        return null;
    }

    private void ExecutePrecompute(WizardModel wm, WizardStep wizardStep)
    {
        Precompute? precompute = null;
        // The Precompute step's own concept is preferred. If it is missing, the precompute
        // referenced by the structural analysis is used instead.
        var precomputeStep = wm.WizardSteps.FirstOrDefault(s => s.ConceptType == typeof(Precompute));
        if (precomputeStep != null && precomputeStep.Concept.Value is Precompute precomputeConcept)
        {
            precompute = precomputeConcept;
        } else
        {
            var structStep = wm.WizardSteps.FirstOrDefault(s => s.ConceptType == typeof(StructuralAnalysis));
            if(structStep != null)
            {
                if(structStep.Concept.Value is StructuralAnalysis structuralAnalysis)
                {
                    precompute = ((Precompute)structuralAnalysis.Precompute);
                }
            }
        }

        // Execution starts only for a precompute that has not yet run and reports it can run, so
        // activating the step again after success does nothing.
        if (precompute is not null && !precompute.Executed && precompute.CanExecute())
        {
            var activity = precompute.ExecuteAsync();
            // The activity is awaited on a thread-pool task that nobody awaits, so the wizard
            // callback returns at once while the precompute keeps running.
            Task.Run(async () =>
            {
                if (activity != null)
                {
                    await Task.Run(() => activity.Await());
                }
            });
        }
    }

    private void ExecuteRuns(WizardModel wm, WizardStep wizardStep)
    {
        IActivity? runActivity = null;
        // Acts on the run that GenerateRuns placed on the first Run step. If that step has no Run
        // concept, nothing starts.
        var runStep = wm.WizardSteps.FirstOrDefault(s => s.ConceptType == typeof(Run));
        if (runStep != null)
        {
            if (runStep.Concept.Value is Run run)
            {
                runActivity = run.ExecuteAsync();
            }
        }
        if(runActivity != null)
        {
            // As with the precompute, waiting for the run happens in the background, and the
            // callback does not block or see its outcome.
            Task.Run(async () =>
            {
                await Task.Run(() => runActivity.Await());
            });
        }
    }

    /// <summary>
    /// Read-only bool indicating whether DIRECT simulation workflow is enabled (actions)
    /// </summary>
    public bool IsDirectAnalysisEnabled => false;
    /// <summary>
    /// True only for ResponseReconstruction. It controls both whether IncludeMorisonLoads is
    /// enabled in the UI and whether CreateSteps adds the Wasim steps.
    /// </summary>
    public bool AreMorisonLoadsEnabled => StructuralAnalysisType == StructuralAnalysisType.ResponseReconstruction;

    /// <summary>
    /// Which type of analysis to run (FLS, ULS ...)
    /// </summary>
    [DataMember]
    [Scriptable]
    public AnalysisType AnalysisType
    {
        get
        {
            return analysisType;
        }
        set
        {
            // The setter goes through SetValue with the Layout flag. This value chooses between
            // the FLS and ULS step sets in CreateSteps.
            SetValue(ref analysisType, value, GALDALOR.Commons.ModelCore.PropertyChangedFlags.Layout);
        }
    }

    /// <summary>
    /// Whether DLCs are generated with DIRECT or response reconstruction DLCs
    /// </summary>
    [DataMember]
    [Scriptable]
    public StructuralAnalysisType StructuralAnalysisType
    {
        get
        {
            return structuralAnalysisType;
        }
        set
        {
            // Changing this away from ResponseReconstruction drops the Wasim and load transfer
            // steps from the next step list, even if IncludeMorisonLoads stays true.
            SetValue(ref structuralAnalysisType, value, GALDALOR.Commons.ModelCore.PropertyChangedFlags.Layout);
        }
    }
    /// <summary>
    /// Whether to do Wasim solve analysis and LTF when doing response reconstruction
    /// </summary>
    [DataMember]
    [Scriptable]
    [EnableBy(nameof(AreMorisonLoadsEnabled))]
    public bool IncludeMorisonLoads
    {
        get
        {
            return includeMorisonLoads;
        }
        set
        {
            // Stored regardless of whether it is enabled. CreateSteps checks
            // AreMorisonLoadsEnabled again, so a true value with another analysis type has no
            // effect.
            SetValue(ref includeMorisonLoads, value, GALDALOR.Commons.ModelCore.PropertyChangedFlags.Layout);
        }
    }
}
