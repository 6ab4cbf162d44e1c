/*
 * Builds the three kinds of fatigue check point (element, hot spot and joint) and returns each
 * only through its interface type, so callers never name the concrete classes. Each method passes
 * its arguments unchanged to a single constructor and keeps no state, so the methods can be called
 * in any order. The element and hot spot kinds each have two overloads, which differ in the inputs
 * that identify or describe the point.
 */
namespace MELVENIX.Sesam.Sif.CapacityModel

{
    public static class FatigueCheckPointFactory
    {
        /// <summary>
        /// Builds an element check point without a weld normal line. Null is passed for the
        /// constructor's last five parameters, so callers of this overload have no way to set them.
        /// </summary>
        public static SifApi.CapacityModel.IFatigueCheckPointElement CreateCheckPointElement
        (
            int                                                                 elementNumber,
            SifApi.CapacityModel.FatigueCheckPointElementAnalysisSpecification  fatigueCheckPointElementAnalysisSpecification,
            SifApi.CapacityModel.ISnCurveLibrary                                snCurveLibrary,
            SifApi.CapacityModel.IUnitAdapter                                   unitAdapter,
            SifApi.Core.CoreDefinitions.SesamCoreContext                            sesamCoreContext,
            SifApi.Core.CoreDefinitions.SesamFatigueCheckPointElementMethod         sesamFatigueCheckPointElementMethod
        )
        {
            return new FatigueCheckPointElement(elementNumber, fatigueCheckPointElementAnalysisSpecification, snCurveLibrary, unitAdapter, sesamCoreContext, sesamFatigueCheckPointElementMethod, null,null,null,null,null);
        }

        /// <summary>
        /// Matches the overload above but also takes a weld normal line, which is passed second to
        /// the constructor. The trailing five constructor parameters are again null.
        /// </summary>
        public static SifApi.CapacityModel.IFatigueCheckPointElement CreateCheckPointElement
        (
            int                                                                 elementNumber,
            SifApi.CapacityModel.IWeldNormalLine                                weldNormalLine,
            SifApi.CapacityModel.FatigueCheckPointElementAnalysisSpecification  fatigueCheckPointElementAnalysisSpecification,
            SifApi.CapacityModel.ISnCurveLibrary                                snCurveLibrary,
            SifApi.CapacityModel.IUnitAdapter                                   unitAdapter,
            SifApi.Core.CoreDefinitions.SesamCoreContext                            sesamCoreContext,
            SifApi.Core.CoreDefinitions.SesamFatigueCheckPointElementMethod         sesamFatigueCheckPointElementMethod
        )
        {
            return new FatigueCheckPointElement(elementNumber, weldNormalLine, fatigueCheckPointElementAnalysisSpecification, snCurveLibrary, unitAdapter, sesamCoreContext, sesamFatigueCheckPointElementMethod,null,null,null,null,null);
        }

        /// <summary>
        /// Builds a hot spot from a full hot spot analysis specification. When a caller omits
        /// collectAllAnglesAndDirections, it defaults to false; either way the value is forwarded
        /// unchanged as the constructor's last argument.
        /// </summary>
        public static SifApi.CapacityModel.IFatigueCheckPointHotSpot CreateCheckPointHotSpot
        (
            SifApi.CapacityModel.FatigueCheckPointHotSpotAnalysisSpecification fatigueCheckPointHotSpotAnalysisSpecification,
            SifApi.CapacityModel.ISnCurveLibrary                               snCurveLibrary,
            SifApi.CapacityModel.IUnitAdapter                                  unitAdapter,
            SifApi.Core.CoreDefinitions.SesamCoreContext                           sesamCoreContext,
            SifApi.Core.CoreDefinitions.SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod,
            bool                                                               collectAllAnglesAndDirections = false
        )
        {
            return new FatigueCheckPointHotSpot(fatigueCheckPointHotSpotAnalysisSpecification, snCurveLibrary, unitAdapter, sesamCoreContext, sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod, collectAllAnglesAndDirections);
        }

        /// <summary>
        /// Builds a hot spot identified by hotSpotNumber from a general check point specification.
        /// Unlike the overload above, it has no collect-all flag to forward, so it calls a
        /// different constructor.
        /// </summary>
        public static SifApi.CapacityModel.IFatigueCheckPointHotSpot CreateCheckPointHotSpot
        (
            int                                                  hotSpotNumber,
            SifApi.CapacityModel.IFatigueCheckPointSpecification fatigueCheckPointSpecification,
            SifApi.CapacityModel.ISnCurveLibrary                 snCurveLibrary,
            SifApi.CapacityModel.IUnitAdapter                    unitAdapter,
            SifApi.Core.CoreDefinitions.SesamCoreContext             sesamCoreContext,
            SifApi.Core.CoreDefinitions.SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod
        )
        {
            return new FatigueCheckPointHotSpot(hotSpotNumber, fatigueCheckPointSpecification, snCurveLibrary, unitAdapter, sesamCoreContext, sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod);
        }

        /// <summary>
        /// Builds a joint check point for a node and the numbers of the elements connected to it.
        /// Unlike the other kinds, it takes no core context or method choice, only the S-N curve
        /// library and the unit adapter.
        /// </summary>
        public static SifApi.CapacityModel.IFatigueCheckPointJoint CreateCheckPointJoint
        (
            int nodeNumber, 
            System.Collections.Generic.List<int> connectedElements, 
            SifApi.CapacityModel.ISnCurveLibrary snCurveLibrary, 
            SifApi.CapacityModel.IUnitAdapter unitAdapter
        )
        {
            return new FatigueCheckPointJoint(nodeNumber, connectedElements, snCurveLibrary, unitAdapter);
        }
    }
}
