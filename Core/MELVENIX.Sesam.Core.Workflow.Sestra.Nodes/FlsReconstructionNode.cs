/*
 * Reconstructs displacements for fatigue limit-state inputs, choosing for each input whether
 * stresses go through peak-and-valley screening or through a plain model completion. The screening
 * settings (S-N curves, units, K-factor assignments, thread count, element method, time window,
 * working directory, weld normal lines) are stored by SetProperties and only read when a screening
 * completion is built. GetReconstructor passes that completion to the displacement source factory
 * together with the pipeline. SetProperties therefore has to run before the first input arrives,
 * or screening inputs get fields still at their defaults.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;
using MELVENIX.Sesam.Core.Jnl.Parser;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementNodeMappingCommon;
using MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// SetProperties is an explicit interface member, so callers reach it only through an
    /// IFlsDisplacementProviderSettings reference, not through the node type.
    /// </summary>
    public class FlsReconstructionNode : ReconstructionNode<FlsReconstructionInput>, IFlsDisplacementProviderSettings
    {
        // Capacity model stuff
        private ISnCurveLibrary snCurveLibrary;
        /// <summary>
        /// Along with the other settings fields, this is handed unchanged to each
        /// PeakAndValleyInstanceAndCompletion; plain inputs never read it.
        /// </summary>
        private IUnitAdapter unitAdapter;
        private SesamCoreContext sesamCoreContext;

        // Fatigue
        private FatigueCheckPointSpecificationSestra fatigueCheckPointSpecificationSestra;
        /// <summary>
        /// Defaults to one-degree sectors until SetProperties supplies a sector method.
        /// </summary>
        private SesamFatigueSectorMethod sectorMethod = SesamFatigueSectorMethod.OneDegreeSector;
        /// <summary>
        /// The K-factor specifications and their element-mapped assignments travel together into
        /// the screening completion.
        /// </summary>
        private List<Assignment<StressTypeKFactorsSpecification>> stressTypeKFactorsSpecifications;
        private ElementMapper<StressTypeKFactorsSpecification> stressTypeKFactorsAssignments;
        private int numberOfThreadsForStressCalculation;
        /// <summary>
        /// There is no initializer, so before SetProperties this holds the enum's zero value.
        /// </summary>
        private SesamFatigueCheckPointElementMethod elementScreeningMethod;
        /// <summary>
        /// Copied onto each screening completion when it is built; it stays null unless a caller
        /// sets it.
        /// </summary>
        public CheckPointIdLookup CheckPointIdLookup { get; set; }

        /// <summary>
        /// Both bounds are 0 until SetProperties replaces them with the directive's times or with
        /// infinities.
        /// </summary>
        private double startTime;
        private double endTime;
        private string workingDirectory;
        /// <summary>
        /// Keyed by an int element id and passed as-is to the screening completion.
        /// </summary>
        private Dictionary<int, IWeldNormalLine> weldNormalLinesPerExternalElement;

        /// <summary>
        /// Starts as a null observer, so a screening completion receives an observer even when none
        /// is configured.
        /// </summary>
        public IPrincipalStressHistoryObserver PrincipalStressHistoryObserver { get; set; } = new NullPrincipalStressHistoryObserver();

        public FlsReconstructionNode(IDisplacementSourceFactory displacementSourceFactory) : base(displacementSourceFactory, false)
        {
        }

        /// <summary>
        /// Must be called before any reconstruction, since the screening completion takes these
        /// fields as they are when it is built.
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
            Dictionary<int, IWeldNormalLine> weldNormalLinesPerExternalElement)
        {
            // Each argument is stored by reference; changing the passed collections later also
            // changes what future screening completions see.
            this.snCurveLibrary = snCurveLibrary;
            this.unitAdapter = unitAdapter;
            this.sesamCoreContext = sesamCoreContext;
            this.fatigueCheckPointSpecificationSestra = fatigueCheckPointSpecificationSestra;
            this.stressTypeKFactorsSpecifications = stressTypeKFactorsSpecifications;
            this.stressTypeKFactorsAssignments = stressTypeKFactorsAssignments;
            this.numberOfThreadsForStressCalculation = numberOfThreadsForStressCalculation;
            this.elementScreeningMethod = elementScreeningMethod;
            this.sectorMethod = sectorMethod;
            // A missing time-history directive leaves the time window unbounded at both ends.
            this.startTime = timeHistoryDirective?.TimeStart ?? double.NegativeInfinity;
            this.endTime = timeHistoryDirective?.TimeEnd ?? double.PositiveInfinity;
            workingDirectory = workingDir;
            this.weldNormalLinesPerExternalElement = weldNormalLinesPerExternalElement;
        }

        protected override IDisplacementConstructor GetReconstructor(FlsReconstructionInput input)
        {
            // The completion is chosen per input, so screening and plain inputs can go through the
            // same node.
            return DisplacementSourceFactory.CreateConstructor(input, GetSestraCompletion(input, Pipeline), Pipeline);
        }

        /// <summary>
        /// A new completion is built on every call, so the observer and lookup values are those
        /// current at that moment, and reassigning the node properties afterwards does not affect
        /// completions already built.
        /// </summary>
        private ISestraElementCompletion GetSestraCompletion(FlsReconstructionInput input, IPostProcessingPipeline pipeline)
        {
            // Peak-and-valley screening is used only when the input asks for it, limited to its
            // screening element ids; otherwise a plain model completion is used.
            return input.Screen ? new PeakAndValleyInstanceAndCompletion(
                Pipeline,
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
                input.ScreeningElementIds,
                weldNormalLinesPerExternalElement)
            {
                PrincipalStressHistoryObserver = PrincipalStressHistoryObserver,
                CheckPointIdLookup = CheckPointIdLookup,
            } : new ModelCompletion(pipeline);
        }
    }
}
