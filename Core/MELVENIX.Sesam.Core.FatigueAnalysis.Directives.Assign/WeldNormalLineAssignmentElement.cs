using System;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign
{
    /// <summary>
    /// Element type of Assignment classified as either element or a hotspot.
    /// </summary>
    public class WeldNormalLineAssignmentElement : IWeldNormalLineAssignment
    {
        /// <summary>
        /// The type is fixed at Element and cannot be changed by callers.
        /// </summary>
        private readonly WeldNormalLineAssignmentType assignmentType = WeldNormalLineAssignmentType.Element;

        /// <summary>
        /// Gets the assignment type.
        /// </summary>
        public WeldNormalLineAssignmentType Type => assignmentType;

        /// <summary>
        /// Gets or sets the name of the element.
        /// </summary>
        public string ElementName { get; set; } = string.Empty;

    }
}
