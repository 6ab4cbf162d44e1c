using MELVENIX.Sesam.Core.Directives;
using System;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign
{
    /// <summary>
    /// Directive WELD-NORMAL-LINE-METHOD for Fatigue.
    /// Used to change Hotspot fatigue stress method for the weldlines.
    /// </summary>
    public class WeldNormalLineMethod : ExecutionDirective<IAssignable>
    {
        /// <summary>
        /// Gets/Sets the method type definition to use.
        /// </summary>
        public WeldNormalLineMethodType Type { get; set; } = WeldNormalLineMethodType.Unknown;

    }

    /// <summary>
    /// The stress method types for a weld normal line.
    /// </summary>
    public enum WeldNormalLineMethodType
    {
        /// <summary>
        /// Calculates the nominal sector and area stress.
        /// </summary>
        SectorStress,

        /// <summary>
        /// Recovers the area stress, if available.
        /// </summary>
        AreaStress,

        /// <summary>
        /// Unknown method type.
        /// </summary>
        Unknown
    }
}
