using MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;
using System.Collections.Generic;
using MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// Settings contract for a fatigue displacement provider; SetProperties supplies the
    /// configuration, and the two properties expose the observer and the check point lookup.
    /// </summary>
    public interface IFlsDisplacementProviderSettings
    {
        /// <summary>
        /// Passes every fatigue input in one call. weldNormalLinesPerExternalElement is optional
        /// and keyed by external element id; when omitted it is null rather than an empty
        /// dictionary.
        /// </summary>
        void SetProperties(
            FatigueCheckPointSpecificationSestra fatigueCheckPointSpecificationSestra,
            List<ElementNodeMappingCommon.Assignment<StressTypeKFactorsSpecification>> stressTypeKFactorsSpecifications,
            ElementMapping.ElementMapper<StressTypeKFactorsSpecification> stressTypeKFactorsAssignments,
            ISnCurveLibrary snCurveLibrary,
            IUnitAdapter unitAdapter,
            MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamCoreContext sesamCoreContext,
            int numberOfThreadsForStressCalculation,
            MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamFatigueCheckPointElementMethod elementScreeningMethod,
            MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamFatigueSectorMethod sectorMethod,
            Core.FatigueAnalysis.Directives.Define.TimeHistoryFatigueTime timeHistoryDirective,
            string workingDir,
            Dictionary<int,IWeldNormalLine>? weldNormalLinesPerExternalElement = null);

        /// <summary>
        /// Gets the result observer used to collect principal stress history results during analysis.
        /// </summary>
        IPrincipalStressHistoryObserver PrincipalStressHistoryObserver { get; set; }

        /// <summary>
        /// Gets lookup helper that maps external element Id and optional design data id together with SESTRA concept name and index.
        /// </summary>
        CheckPointIdLookup CheckPointIdLookup { get; set; }
    }
}
