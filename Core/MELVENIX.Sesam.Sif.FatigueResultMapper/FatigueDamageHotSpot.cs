/*
 * Holds one hot spot number and the damage results appended to it, one for each result case
 * applied; the factory only wraps the constructor.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.FatigueResultMapper;

public class FatigueDamageHotSpot : IFatigueDamageHotSpot
{
    public FatigueDamageHotSpot(int ihots)=>Ihots=ihots;
    public int Ihots { get; }
    public List<IFatigueDamageResultCaseResult> Result { get; set; } = [];
}

public static class FatigueDamageHotSpotFactory
{
    public static IFatigueDamageHotSpot Create(int ihots) => new FatigueDamageHotSpot(ihots);
}
