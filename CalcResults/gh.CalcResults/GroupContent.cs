namespace gh.CalcResults
{
    /// <summary>
    /// replacement for the unstructured boolean parameters used to control whether groups were cached with just headers, with just stats or with both, prevents group writers asking for groups in states that don't contain the relevant information
    /// </summary>
    public enum GroupContent
    {
        /// <summary>
        /// Only FullGroup holds series data; the two preview members differ only in whether header
        /// stats were cached with them.
        /// </summary>
        FullGroup,
        PreviewGroupWithStats,
        PreviewGroupWithoutStats
    };
}
