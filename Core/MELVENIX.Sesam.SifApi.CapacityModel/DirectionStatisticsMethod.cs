namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Methods for analysing the spatial distribution of directional stress components
    /// across a hot-spot patch, as described in RP C203 (2024) Section 3.6.
    /// </summary>
    public enum DirectionStatisticsMethod
    {
        /// <summary>
        /// Simplified method (RP C203 Section 3.6.2.1):
        /// Collects the per-time-step dominant stress axis (reference vector)
        /// and the corresponding principal stress. Resulting direction is the
        /// spatial average of the reference vectors.
        /// </summary>
        Simplified,

        /// <summary>
        /// Angle analysis method (RP C203 Section 3.6.2.2):
        /// For each result point at each time step, computes the angle of the
        /// dominant stress axis relative to the reference vector. This enables
        /// uniform and non-uniform direction detection across the HSR patch.
        /// </summary>
        AngleAnalysis,

        /// <summary>
        /// Angle analysis with +90° flip: identical to AngleAnalysis except the angle is
        /// not computed against the reference vector but against a reference vector rotated
        /// by +90° in the global XY plane. Note that the original is @ -90.
        /// </summary>
        AngleAnalysisFlip,
        // the names the accumulator factory and accumulators use
        DefaultMethod,
        Angle9Method,
        Angle9MethodFlipAlpha,
        AngleAnalysisFlipDirection,
        Miner
    }
}
