using System;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign
{
    /// <summary>
    /// The switch type On that can be used to turn fatigue on/off for a WeldNormalLine.
    /// </summary>
    public class WeldNormalLineSwitchOn : IWeldNormalLineSwitch
    {
        /// <summary>
        /// The type is fixed at On. The name defaults to empty and the assignment is null until one
        /// is set.
        /// </summary>
        private readonly WeldNormalLineSwitchType switchType = WeldNormalLineSwitchType.On;

        /// <summary>
        /// Gets the switch type.
        /// </summary>
        public WeldNormalLineSwitchType Type => switchType;

        /// <summary>
        /// Gets or sets the name of the weld normal line.
        /// </summary>
        public string WeldNormalLineName { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the assignment of the weld normal line.
        /// </summary>
        public IWeldNormalLineAssignment Assignment { get; set; }

    }
}
