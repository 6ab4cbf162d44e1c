namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Makes a rain-flow cycle count accumulator for a number of result points, with the stress
    /// methods bound when the factory was made.
    /// </summary>
    public interface IRainflowCycleCountAccumulatorFactory
    {
        IRainflowCycleCountAccumulator Create(int numberOfResultPoints);
    }
}
