using System;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign
{
    /// <summary>
    /// IWeldNormalLineAssignment Interface.
    /// </summary>
    public interface IWeldNormalLineAssignment 
    {
        /// <summary>
        /// Gets the assignment type.
        /// </summary>
        WeldNormalLineAssignmentType Type { get; }
    }
    /// <summary>
    /// The types of weld normal line tagging that can be done.
    /// </summary>
    public enum WeldNormalLineAssignmentType
    {
        /// <summary>
        /// The tag type element corresponds to assigning the weldline to a finite element.
        /// </summary>
        Element,
        /// <summary>
        /// The tag type hotspot corresponds to assigning the weldline to a finite elements hot spot(points).
        /// </summary>
        Hotspot
    }
}
