/*
 * Copies one check point's hot-spot data into read-only properties, pairing each value from the
 * internal hot-spot data with the same value from the external data. The options, element check,
 * side and weld lines come straight from the constructor arguments. The constructor only assigns
 * values; it computes and validates nothing, so callers get back exactly what they passed in.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
    using System.Collections.Generic;

    /// <summary>
    /// Flattens internal and external hot-spot data into separate properties for one check point.
    /// </summary>
    public struct FatigueCheckPointHotSpotAnalysisSpecification
    {
        public FatigueCheckPointHotSpotAnalysisSpecification(
            HotSpotDataSpecification hotSpotDataSpecification,
            IFatigueCheckPointHotSpotOptions fatigueCheckPointHotSpotOptions,
            SesamFatigueElementCheck elementCheck,
            SesamFatigueCheckPointSide side,
            IWeldNormalLine weldNormalLine,
            IWeldLine weldLine)
        {
            // The identifier comes from the specification itself, not from either the internal or
            // the external hot-spot data.
            CheckPointId = hotSpotDataSpecification.CheckPointId;

            // Internal values go to the plain-named properties and external values to the
            // External-suffixed ones.
            HotSpotNodeNumber = hotSpotDataSpecification.HotSpotDataInternal.HotSpotNodeNumber;
            HotSpotNodeNumberExternal = hotSpotDataSpecification.HotSpotDataExternal.HotSpotNodeNumber;

            FatigueCheckPointHotSpotOptions = fatigueCheckPointHotSpotOptions;

            ElementCheck = elementCheck;
            Side = side;

            // The lists are shared with the HotSpotData instances passed in, so changes to either
            // show in both.
            HotSpotPatchElements = hotSpotDataSpecification.HotSpotDataInternal.HotSpotPatchElements;
            HotSpotPatchElementsExternal = hotSpotDataSpecification.HotSpotDataExternal.HotSpotPatchElements;

            // Both weld lines come from the arguments rather than from the hot-spot data, so the
            // caller decides which lines go with this check point.
            WeldNormalLine = weldNormalLine;
            WeldLine = weldLine;

            // Start node sets are taken the same way as the patch element lists, with the internal
            // set first and the external set second.
            StartNodeSet = hotSpotDataSpecification.HotSpotDataInternal.StartNodeSet;
            StartNodeSetExternal = hotSpotDataSpecification.HotSpotDataExternal.StartNodeSet;
        }

        /// <summary>
        /// default() on this struct skips the constructor, leaving the ids and node numbers zero
        /// and the lists, options and lines null.
        /// </summary>
        public int CheckPointId { get; }

        public int HotSpotNodeNumber { get; }

        public int HotSpotNodeNumberExternal { get; }

        public IFatigueCheckPointHotSpotOptions FatigueCheckPointHotSpotOptions { get; }

        public SesamFatigueElementCheck ElementCheck { get; }

        public SesamFatigueCheckPointSide Side { get; }

        public List<int> HotSpotPatchElements { get; }

        public List<int> HotSpotPatchElementsExternal { get; }

        public IWeldNormalLine WeldNormalLine { get; }

        public IWeldLine WeldLine { get; }

        public List<int> StartNodeSet { get; }

        public List<int> StartNodeSetExternal { get; }
    }
}
