/*
 * Contract for computing a fatigue check-point result for one hotspot from a shared context.
 */
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    internal interface IHotspotFatigueStrategy
    {
        FatigueCheckPointResult ComputeFatigue(HotSpotCheck hotspot, HotspotFatigueContext context);
    }
}
