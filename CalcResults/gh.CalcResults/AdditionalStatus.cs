namespace gh.CalcResults
{
    /// <summary>
    /// enumeration to indicate whether additional variables have been matched to the primary ones
    /// </summary>
    public enum AdditionalStatus : int
    {
        /// <summary>
        /// Zero means no matching; the later members take 1, 2 and 3 in declaration order, so
        /// inserting a member renumbers the ones after it.
        /// </summary>
        NO_ADDITIONAL_STATUS = 0,
        /// <summary>
        /// Implicitly 1, with the two-dimensional and combined cases following at 2 and 3.
        /// </summary>
        MATCHED_ONE_DIMENSIONAL,
        MATCHED_TWO_DIMENSIONAL,
        MATCHED_ONE_AND_TWO_DIMENSIONAL
    };
}
