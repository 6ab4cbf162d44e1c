using MELVENIX.Sesam.Core.Directives;
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign
{
    /// <summary>
    /// Hotspot type of Assignment classified as either element or a hotspot.
    /// </summary>
    public class WeldNormalLineAssignmentHotspot : IWeldNormalLineAssignment
    {
        /// <summary>
        /// The type is fixed at Hotspot. The list starts empty rather than null, so callers can add
        /// names without creating it.
        /// </summary>
        private readonly WeldNormalLineAssignmentType assignmentType = WeldNormalLineAssignmentType.Hotspot;

        /// <summary>
        /// Gets the assignment type.
        /// </summary>
        public WeldNormalLineAssignmentType Type => assignmentType;

        /// <summary>
        /// Gets or sets the names of the hotspots.
        /// </summary>
        public List<string> HotspotNames { get; set; } = new List<string>();

    }
}
