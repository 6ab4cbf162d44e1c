namespace gh.CalcResults
{
    /// <summary>
    /// Describes how group writing should be perfomed where a file of the name to be written is already present
    /// </summary>
    public enum OverwriteBehaviour
    {
        /// <summary>
        /// Overwriting is 0 and therefore the default.
        /// </summary>
        OverwriteExistingOutput,
        DoNotOverwriteExistingOutput
    };
}
