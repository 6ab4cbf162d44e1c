using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign
{
    /// <summary>
    /// Directive WELD-NORMAL-LINE for fatigue to switch on/off weld normal line.
    /// </summary>
    public class WeldNormalLine : ExecutionDirective<IAssignable>
    {
        /// <summary>
        /// Gets or sets the type of Assignment
        /// </summary>
        public IWeldNormalLineSwitch Switch { get; set; }
    }
}
