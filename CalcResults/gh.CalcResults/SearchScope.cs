namespace gh.CalcResults
{
    /// <summary>
    /// Enumeration used to control whether to search recursively or not
    /// </summary>
    public enum SearchScope : int
    {
        /// <summary>
        /// The recursive search is 0 and therefore the default.
        /// </summary>
        RecursiveSearch,
        RootDirectoryOnly
    };
}
