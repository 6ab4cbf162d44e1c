/*
 * Plain data holder for one damage position: its hot spots keyed by hot spot number, its number
 * and name, its two positions, and the SCF rule and side definition that FatigueDamage fills in.
 * Both positions default to 0.0.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.FatigueResultMapper;

public class FatigueDamagePosition:IFatigueDamagePosition
{
    public SortedDictionary<int, IFatigueDamageHotSpot> ListDamageHotSpots { get; set; } = new();
    public int Iname { get; set; }
    public string Name { get; set; }
    public double MemberPosition { get; set; } = 0.0;
    public double BeamPosition { get; set; } = 0.0;
    public string ScfCalculationRule { get; set; }
    public string ScfComponentSideDefinition { get; set; }
}

public static class FatigueDamagePositionFactory
{
    public static IFatigueDamagePosition Create() => new FatigueDamagePosition();
}
