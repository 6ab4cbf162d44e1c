namespace MELVENIX.Sesam.SifApi.Core
{
    /// <summary>
    /// Number of index parts a record carries, with UnknownIndex for when it cannot be told.
    /// </summary>
    public enum SifIndexType
    {
        NoIndex = 0,
        OneIndex = 1,
        TwoIndex = 2,
        ThreeIndex = 3,
        UnknownIndex = 4
    }

    /// <summary>
    /// Whether an index value may occur more than once.
    /// </summary>
    public enum SifIndexRepeatCode
    {
        Unique = 0,
        Repeated = 1,
        Unknown = 2
    }
}
