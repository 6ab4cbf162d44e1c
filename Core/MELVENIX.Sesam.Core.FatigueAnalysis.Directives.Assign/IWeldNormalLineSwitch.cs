using System;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign
{
    /// <summary>
    /// IWeldNormalLineSwitch interface.
    /// </summary>
    public interface IWeldNormalLineSwitch
    {
        /// <summary>
        /// Gets the switch type.
        /// </summary>
        WeldNormalLineSwitchType Type { get; }
    }

    /// <summary>
    ///The switch types that can be used to turn fatigue on/off for a weldline.
    /// </summary>
    public enum WeldNormalLineSwitchType
    {
        /// <summary>
        /// Fatigue recovery is turned off for a weldline.
        /// </summary>
        Off,
        /// <summary>
        /// Fatigue recovery is turned on for a weldline.
        /// </summary>
        On
    }
}
