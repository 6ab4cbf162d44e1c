/*
 * Read-only hot-spot specification: type, effective stress method, alpha method and alpha value,
 * and an angle unit with an angle tolerance.
 */
using System;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface IFatigueCheckPointSpecification
    {
        CoreDefinitions.SesamFatigueHotSpotType Type { get; }
        CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethodS4341 Method { get; }
        CoreDefinitions.SesamFatigueHotSpotRpc203AlphaMethod AlphaMethod { get; }
        double Alpha { get; }
        CoreDefinitions.SesamFatigueAngleUnit AngleUnit { get; }
        double AngleTolerance { get; }
    }
}
