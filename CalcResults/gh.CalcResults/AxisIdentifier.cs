namespace gh.CalcResults
{
    /// <summary>
    /// enumeration to indicate the axis of a variable
    /// </summary>
    public enum AxisIdentifier
    {
        /// <summary>
        /// Implicitly 0, with SecondaryAxis at 1, so the order of the two members fixes their
        /// values.
        /// </summary>
        PrimaryAxis,
        SecondaryAxis
    };
}
