namespace gh.CalcResults
{
    /// <summary>
    /// Enumeration equivalent to gh::CRCoreLib::CRWrite::OutputFileTypes in the C++ DLL
    /// </summary>
    public enum OutputFileType
    {
        /// <summary>
        /// The header file type is 0 and the data file type is 1.
        /// </summary>
        CRHeaderFile,
        CRDataFile
    };
}
