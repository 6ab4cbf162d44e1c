namespace gh.CalcResults
{
    /// <summary>
    /// used to represent the cache state of a data file
    /// </summary>
    public enum PersistedDataState : int
    {
        /// <summary>
        /// 0 means no file has been written for the group at all.
        /// </summary>
        GroupNotPersisted,
        PersistedDataFullyCached,
        PersistedDataNotFullyCached
    };
}
