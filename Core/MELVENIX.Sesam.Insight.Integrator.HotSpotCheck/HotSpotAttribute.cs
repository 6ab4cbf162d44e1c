/*
 * Enumerates the hot-spot attributes, each carrying a display text in its Description attribute.
 */
using System.ComponentModel;

namespace MELVENIX.Sesam.Insight.Integrator.HotSpotCheck
{
    /// <summary>
    /// Members take values from zero upward in declared order, so reordering them changes their
    /// numbers.
    /// </summary>
    public enum HotSpotAttribute
    {
        [Description("Check Point Id")]
        CheckPointId,
        [Description("Weld Normal")]
        WeldNormal,
        [Description("S-N Curve")]
        SnCurve,
        [Description("Fatigue Check Point Side")]
        CheckpointSide,
        [Description("Hot Spot Type")]
        HotSpotType,
        [Description("Method")]
        HotSpotMethod,
        [Description("Angular Tolerance")]
        AngularTolerance,
        [Description("Alpha")]
        Alpha
    }
}
