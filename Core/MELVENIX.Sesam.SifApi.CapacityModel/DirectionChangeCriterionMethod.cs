namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Method for determining how fatigue cycles are grouped for the §3.5 direction change criterion.
    /// </summary>
    public enum DirectionChangeCriterionMethod
    {
        /// <summary>No direction change criterion is applied (default — preserves SIFEN 8016 behaviour).</summary>
        None,

        /// <summary>
        /// All T4 extreme magnitudes across the time series form one cycle group per Save.
        /// The reference direction is the maximum absolute T4. If the angle band is exceeded,
        /// all Save values are scaled to half.
        /// </summary>
        TimeSeries,

        /// <summary>
        /// Each rainflow cycle period (A_r, B_r) forms its own group. The reference direction
        /// is the larger of |T4_A| and |T4_B|. Saves are scaled only when that cycle's direction
        /// exceeds the angle band.
        /// </summary>
        PerCycle,
        HighTimeResolution
    }
}
