/*
 * Builds ResultPointDamageResult instances behind the interface. The seven-argument overload sets
 * every field, while the three-argument one leaves result case, entity number, sector and
 * critical-plane index unset, so their getters throw.
 */
using MELVENIX.Sesam.SifApi.Storage.Fatigue;

namespace MELVENIX.Sesam.Sif.Storage.Fatigue;

public static class ResultPointDamageResultFactory
{
    public static IResultPointDamageResult Create(int resultPointNumber, int resultCase, int sesamEntityNumber,
        double damage, double numberOfCycles, int sectorIndex, int criticalPlaneIndex)
    {
        return new ResultPointDamageResult(resultPointNumber, resultCase, sesamEntityNumber, damage, numberOfCycles,
            sectorIndex, criticalPlaneIndex);
    }

    public static IResultPointDamageResult Create(int resultPointNumber, double damage, double numberOfCycles)
    {
        return new ResultPointDamageResult(resultPointNumber, damage, numberOfCycles);
    }
}
