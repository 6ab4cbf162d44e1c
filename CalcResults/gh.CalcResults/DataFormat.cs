namespace gh.CalcResults
{
    /// <summary>
    /// used for indicating or requesting the write format for a calcresults data file
    /// </summary>
    public enum DataFormat
    {
        /// <summary>
        /// Implicitly 0 and 1 in declaration order, so reordering changes the numbers stored or
        /// passed.
        /// </summary>
        ASCII,
        Binary
    };
}
