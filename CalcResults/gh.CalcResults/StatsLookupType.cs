namespace gh.CalcResults
{
    /// <summary>
    /// whether to query CalcResults library for stats, should it contain them
    /// </summary>
    public enum StatsLookupType
    {
        /// <summary>
        /// HeaderStatsOnly is 0; the second member tries the series first and falls back to the
        /// header stats.
        /// </summary>
        HeaderStatsOnly,
        SeriesThenHeaderStats
    };
}
