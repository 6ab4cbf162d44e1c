/*
 * Runs Sestra with a streaming runner whose completion computes fatigue results, using the
 * settings handed in through IFlsDisplacementProviderSettings.SetProperties. SetProperties must be
 * called before Map, because the runner is built inside Map and reads these fields at that point.
 * Each run gets a new PeakAndValleyInstanceAndCompletion holding the stored settings, the time
 * window, the injected history observer and the check point lookup. Input validation, pipeline
 * creation and the completion flag come from the base node.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementNodeMappingCommon;
using MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

public class SestraPeakAndValleyMappingNode : SestraElementDisplacementMappingNode, IFlsDisplacementProviderSettings
{
    public CheckPointIdLookup CheckPointIdLookup { get; set; }
    
    /// <summary>
    /// Both time bounds stay 0 until SetProperties replaces them with the directive's window or
    /// with infinities.
    /// </summary>
    private double startTime;
    private double endTime;
    /// <summary>
    /// Keeps the default sector method until SetProperties replaces it.
    /// </summary>
    private SesamFatigueSectorMethod sectorMethod = SesamFatigueSectorMethod.SectorMethod;

    /// <summary>
    /// Defaults to a NullPrincipalStressHistoryObserver, so the completion receives an observer
    /// even when none is injected.
    /// </summary>
    [Inject]
    public IPrincipalStressHistoryObserver PrincipalStressHistoryObserver { get; set; } =
        new NullPrincipalStressHistoryObserver();
    
    private IPostProcessingPipeline pipeline;

    private List<Assignment<StressTypeKFactorsSpecification>> stressTypeKFactorsSpecifications;
    private ElementMapper<StressTypeKFactorsSpecification> stressTypeKFactorsAssignments;
    private IUnitAdapter unitAdapter;
    private ISnCurveLibrary snCurveLibrary;
    private SesamCoreContext sesamCoreContext;
    private SesamFatigueCheckPointElementMethod elementScreeningMethod;
    private FatigueCheckPointSpecificationSestra fatigueCheckPointSpecificationSestra;
    /// <summary>
    /// Stays 0 until SetProperties supplies a thread count.
    /// </summary>
    private int numberOfThreadsForStressCalculation = 0;
    private string workingDirectory;
    private Dictionary<int, IWeldNormalLine> weldNormalLinesPerExternalElement;

    public SestraPeakAndValleyMappingNode(
        IDisplacementSourceFactory sestraFactory,
        IPostProcessingPipeline pipeline = null
    )
        : base(sestraFactory, pipeline)
    {
        this.pipeline = pipeline;
    }

    /// <summary>
    /// This is an explicit interface implementation, so it can only be called through
    /// IFlsDisplacementProviderSettings. It only stores values; nothing is built until Map asks for
    /// the runner.
    /// </summary>
    void IFlsDisplacementProviderSettings.SetProperties(
        FatigueCheckPointSpecificationSestra fatigueCheckPointSpecificationSestra,
        List<Assignment<StressTypeKFactorsSpecification>> stressTypeKFactorsSpecifications,
        ElementMapper<StressTypeKFactorsSpecification> stressTypeKFactorsAssignments,
        ISnCurveLibrary snCurveLibrary,
        IUnitAdapter unitAdapter,
        SesamCoreContext sesamCoreContext,
        int numberOfThreadsForStressCalculation,
        SesamFatigueCheckPointElementMethod elementScreeningMethod,
        SesamFatigueSectorMethod sectorMethod,
        TimeHistoryFatigueTime timeHistoryDirective,
        string workingDir,
        Dictionary<int, IWeldNormalLine> weldNormalLinesPerExternalElement
    )
    {
        this.snCurveLibrary = snCurveLibrary;
        this.stressTypeKFactorsSpecifications = stressTypeKFactorsSpecifications;
        this.stressTypeKFactorsAssignments = stressTypeKFactorsAssignments;
        this.unitAdapter = unitAdapter;
        this.sesamCoreContext = sesamCoreContext;
        this.fatigueCheckPointSpecificationSestra = fatigueCheckPointSpecificationSestra;
        this.numberOfThreadsForStressCalculation = numberOfThreadsForStressCalculation;
        this.elementScreeningMethod = elementScreeningMethod;
        this.sectorMethod = sectorMethod;
        // A null directive opens the window to (-∞, +∞), so no time step is excluded by time.
        startTime = timeHistoryDirective?.TimeStart ?? double.NegativeInfinity;
        endTime = timeHistoryDirective?.TimeEnd ?? double.PositiveInfinity;
        workingDirectory = workingDir;
        this.weldNormalLinesPerExternalElement = weldNormalLinesPerExternalElement;
    }

    protected override ISestraElementCompletion GetSestraCompletion(IPostProcessingPipeline pipeline)
    {
        // A new completion is built on each call and captures the current field values, so
        // settings changed after Map starts do not affect that run.
        return new PeakAndValleyInstanceAndCompletion(
            pipeline,
            fatigueCheckPointSpecificationSestra,
            stressTypeKFactorsSpecifications,
            stressTypeKFactorsAssignments,
            snCurveLibrary,
            unitAdapter,
            sesamCoreContext,
            elementScreeningMethod,
            numberOfThreadsForStressCalculation,
            startTime,
            endTime,
            workingDirectory,
            null,
            weldNormalLinesPerExternalElement
        )
        {
            PrincipalStressHistoryObserver = PrincipalStressHistoryObserver,
            CheckPointIdLookup = CheckPointIdLookup
        };
    }

    /// <summary>
    /// Uses the arguments from Map (the factory, and the base pipeline, either injected or
    /// orchestrator-backed) to create a streaming runner instead of the base batch runner.
    /// </summary>
    protected override ISestra GetSestraRunner(
        IDisplacementSourceFactory sestraFactory,
        IPostProcessingPipeline pipeline
    )
    {
        return sestraFactory.CreateStreamingDisplacementRunner(
            pipeline,
            GetSestraCompletion(pipeline)
        );
    }
}
