namespace gh.CalcResults
{
    /// <summary>
    /// enumeration to indicate the type of an axis, with numeric values accessible
    /// </summary>
    public enum AxisTypeId : int
    {
        /// <summary>
        /// Implicitly 0, 1 and 2 in order; AxisType copies these, so reordering here silently
        /// changes AxisType as well.
        /// </summary>
        Interval,
        LabelledValue,
        LabelledString
    };
}
