namespace gh.CalcResults
{
    /// <summary>
    /// whether or not a string comparison should be case-sensitive
    /// </summary>
    public enum CaseSensitivity
    {
        /// <summary>
        /// Implicitly 0 for IgnoreCase and 1 for MatchCase, so casting from a bool gives the
        /// expected meaning.
        /// </summary>
        IgnoreCase,
        MatchCase
    };
}
