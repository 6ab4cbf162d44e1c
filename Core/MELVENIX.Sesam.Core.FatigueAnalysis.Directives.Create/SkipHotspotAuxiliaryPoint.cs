/*
 * Marker for a skipped auxiliary point; its Type keeps the enum default.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

public class SkipHotspotAuxiliaryPoint : IHotspotAuxiliaryPoint
{
    public HotspotAuxiliaryPointType Type { get; }
}
