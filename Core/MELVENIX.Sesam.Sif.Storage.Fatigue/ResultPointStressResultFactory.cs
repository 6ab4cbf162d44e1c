/*
 * Builds ResultPointStressResult instances behind the interface. The overload with stressesImag
 * makes StressesImag readable, and the one without leaves it unset, so its getter throws.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.Storage.Fatigue;

namespace MELVENIX.Sesam.Sif.Storage.Fatigue;

public static class ResultPointStressResultFactory
{
    public static IResultPointStressResult Create(int resultPointId, double[] stressesReal, double[] stressesImag,
        Point principalStressDirection)
    {
        return new ResultPointStressResult(resultPointId, stressesReal, stressesImag, principalStressDirection);
    }

    public static IResultPointStressResult Create(int resultPointId, double[] stressesReal,
        Point principalStressDirection)
    {
        return new ResultPointStressResult(resultPointId, stressesReal, principalStressDirection);
    }
}
