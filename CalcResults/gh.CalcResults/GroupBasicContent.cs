namespace gh.CalcResults
{
    /// <summary>
    /// maps to gh::CRCoreLib::CRGroups::BasicContent
    /// </summary>
    public enum GroupBasicContent
    {
        /// <summary>
        /// FullGroup is 0, with PreviewGroup at 1.
        /// </summary>
        FullGroup,
        PreviewGroup
    };
}
