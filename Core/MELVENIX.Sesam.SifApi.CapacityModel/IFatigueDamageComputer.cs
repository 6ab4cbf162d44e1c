/*
 * Computes one fatigue damage value from cycle count and stress range pairs.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface IFatigueDamageComputer
    {
        double FatigueDamage(List<(double cycleCount, double stressRange)> cycles);
    }
}
