namespace gh.CalcResults
{
    /// <summary>
    /// This may exist on the .NET side of things, but the map index operator likes me to declare my own, as it CBA doing the reverse lookup enum to bool, I suppose
    /// </summary>
    public enum StringKeyCaseSensitivity
    {
        /// <summary>
        /// CaseInsensitive is 0, so casting from a bool gives false for insensitive and true for
        /// sensitive.
        /// </summary>
        CaseInsensitive,
        CaseSensitive
    };
}
