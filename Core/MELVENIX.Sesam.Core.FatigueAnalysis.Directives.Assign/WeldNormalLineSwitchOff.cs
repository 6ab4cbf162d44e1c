using System;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign
{
    /// <summary>
    /// The switch type Off that can be used to turn fatigue on/off for a WeldNormalLine.
    /// </summary>
    public class WeldNormalLineSwitchOff : IWeldNormalLineSwitch
    {
        /// <summary>
        /// The type is fixed at Off. Unlike the On switch, this carries no line name or assignment.
        /// </summary>
        private readonly WeldNormalLineSwitchType switchType = WeldNormalLineSwitchType.Off;

        /// <summary>
        /// Gets the switch type.
        /// </summary>
        public WeldNormalLineSwitchType Type => switchType;

    }
}
