/*
 * Auxiliary point of the Enter kind, wrapping an entered point such as a coordinate or node point.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

public class EnterHotspotAuxiliaryPoint : IHotspotAuxiliaryPoint
{
    public HotspotAuxiliaryPointType Type { get; } = HotspotAuxiliaryPointType.Enter;
    public IEnterAuxiliaryPoint EnterAuxiliaryPoint { get; set; }
}
