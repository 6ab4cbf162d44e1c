using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.CapacityModel
{
    /// <summary>
    /// Hotspot capacity model.
    /// </summary>
    public class HotspotModel
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public HotspotModel()
        {
            // Sorted dictionaries keep the entries in ascending integer key order when enumerated.
            WeldNormalLines = new SortedDictionary<int, ITransformedWeldNormalLine>();
            ElementStressComputers = new SortedDictionary<int, ISesamCoreElementStressComputer>();
            // Keyed by internal element id, as the property name states.
            ElementPropertiesOnInternalId = new SortedDictionary<int, SestraElementProperties>();
        }

        /// <summary>
        /// Hotspot identifier (equal to hotspot name).
        /// </summary>
        public string Id => Name;

        /// <summary>
        /// HotSpot check point Id.
        /// </summary>
        public int CheckPointId { get; set; }

        /// <summary>
        /// External node ID for this hotspot check point.
        /// </summary>
        public int ExternalNodeId { get; set; }
        /// <summary>
        /// Name of hotspot.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Node based hotspot formulation
        /// </summary>
        public IFatigueCheckPointHotSpot FatigueCheckPoint { get; set; }


        /// <summary>
        /// WeldNormalLine for input fatigue check points.
        /// </summary>
        public SortedDictionary<int, ITransformedWeldNormalLine> WeldNormalLines { get; }

        /// <summary>
        /// Fatigue sector S-N curves.
        /// </summary>
        public List<SnCurveJson> SectorDefinitions { get; set; }
        /// <summary>
        /// Common S-N curve for all sector parameterizations.
        /// </summary>
        public SnCurveJsonBase SingleSnCurve { get; set; }

        /// <summary>
        /// ElementId stress computers definitions.
        /// </summary>
        public SortedDictionary<int, ISesamCoreElementStressComputer> ElementStressComputers { get; set; }

        /// <summary>
        /// ElementId properties for all relevant elements in all load cases.
        /// </summary>
        public SortedDictionary<int, SestraElementProperties> ElementPropertiesOnInternalId { get; set; }
    }
}
