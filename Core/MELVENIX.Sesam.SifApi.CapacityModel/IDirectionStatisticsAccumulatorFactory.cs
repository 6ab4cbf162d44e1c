namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Factory interface for creating and selecting the direction statistics accumulators.
    /// </summary>
    public interface IDirectionStatisticsAccumulatorFactory
    {
        /// <summary>
        /// Creates a direction statistics accumulator for the given method.
        /// </summary>
        /// <param name="method">The direction statistics method.</param>
        /// <param name="referenceVector">Reference direction vector (unused for Cartesian methods; required for RP C203 compatible methods).</param>
        /// <returns>
        /// A concrete <see cref="IDirectionStatisticsAccumulator"/> instance.
        /// </returns>
        IDirectionStatisticsAccumulator Create(
            DirectionStatisticsMethod method, double[] referenceVector);
    }
}
