namespace gh.CalcResults
{
    /// <summary>
    /// Simplified enumeration to indicate the type of axis - acceptable numeric values correspond to gh::CRCoreLib::CRAxis::AxisType
    /// </summary>
    public enum AxisType : int
    {
        /// <summary>
        /// Each value is cast from AxisTypeId, so the two enums stay numerically equal; converting
        /// through int between them keeps the meaning.
        /// </summary>
        Interval = (int)gh.CalcResults.AxisTypeId.Interval,
        LabelledValue = (int)gh.CalcResults.AxisTypeId.LabelledValue,
        LabelledString = (int)gh.CalcResults.AxisTypeId.LabelledString
    };
}
