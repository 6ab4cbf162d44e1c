namespace gh.CalcResults
{
    /// <summary>
    /// whether the minimum or maximum, etc of a time series should be used in an operation
    /// </summary>
    public enum Extremum
    {
        /// <summary>
        /// Maximum is 0 and therefore the default, with Minimum at 1.
        /// </summary>
        Maximum,
        Minimum    
    };
}
