/*
 * Contract for gathering direction vectors, one at a time or from hot-spot time-step results, and
 * reading back the collected angles in degrees.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface IAngleAccumulator
    {
        int Count { get; }

        void Accumulate(double[] direction);
        int AccumulateFromHotSpotResults(System.Collections.Generic.IReadOnlyList<HotSpotFinalResult> timeStepResults, double zeroStressTolerance = 1e-10);

        void Clear();

        System.Collections.Generic.IReadOnlyList<double> GetAllAnglesDeg();
    }
}
