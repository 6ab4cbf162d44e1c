/*
 * Immutable triple of result case number, damage and cycle count, created once per matched hot
 * spot each time FatigueDamage applies a damage result record.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.FatigueResultMapper;

public class FatigueDamageResultCaseResult(int resultCase, double damage, double cycles) : IFatigueDamageResultCaseResult
{
    public int ResultCase { get; } = resultCase;
    public double Damage { get; } = damage;
    public double Cycles { get; } = cycles;
}

public static class FatigueDamageResultFactory
{
    public static IFatigueDamageResultCaseResult Create(int resultCase, double damage, double cycles) => new FatigueDamageResultCaseResult(resultCase, damage, cycles);
}
