namespace MELVENIX.Sesam.Core.Sestra
{
    /// <summary>
    /// Holds one six-component displacement vector per time step for a single node.
    /// </summary>
    public class NodeDisplacementTimeSeries
    {
        public NodeDisplacementTimeSeries(int numberOfTimeSteps)
        {
            // Capacity is preset and every step is filled, so callers can index any step in [0,
            // numberOfTimeSteps) straight away.
            TimeSeries = new List<double[]>(numberOfTimeSteps);

            for (int i = 0; i < numberOfTimeSteps; i++)
            {
                // Six entries per step, one per DOF; a count of zero leaves the list empty.
                TimeSeries.Add(new double[6]);
            }
        }

        /// <summary>
        /// One dimension is for time and the other for DOF
        /// </summary>
        public List<double[]> TimeSeries { get; }
    }
}
