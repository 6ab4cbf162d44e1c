namespace gh.CalcResults
{
    /// <summary>
    /// nominally maps to gh::CRCoreLib::CRVariable::DataFormat in the C++ DLL, but the value seems to have diverged
    /// </summary>
    public enum VariableDataFormat
    {
        /// <summary>
        /// ASCII is 0 and Binary is 1.
        /// </summary>
        ASCII,
        Binary
    };
}
