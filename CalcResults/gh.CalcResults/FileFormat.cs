namespace gh.CalcResults
{
    /// <summary>
    /// Enumeration of ASCII file formats understandable by GHBladedCommon::DataFileIO.
    /// 
    /// May eventually be used to specify the format of a file when calling functions such as CRDataWriter.WriteVariableToBinaryStructure, should support beyond Bladed-format files ever be required
    /// </summary>
    public enum FileFormat
    {
        /// <summary>
        /// This is the only member, so it is also the default value of the enum.
        /// </summary>
        Bladed,
    };
}
