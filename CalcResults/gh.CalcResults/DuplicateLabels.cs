namespace gh.CalcResults
{
    /// <summary>
    /// whether duplicate items should be allowed in a supplied labels array (for a values) or values array (for a labelled values axis)
    /// </summary>
    public enum DuplicateLabels : int
    {
        /// <summary>
        /// Allow is 0 and therefore the value a field holds before it is set.
        /// </summary>
        Allow,
        DontAllow
    };
}
