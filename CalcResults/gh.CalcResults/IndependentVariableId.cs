namespace gh.CalcResults
{
    /// <summary>
    /// Enumeration used for querying indepedent variables of a Bladed result
    /// </summary>
    public enum IndependentVariableId
    {
        /// <summary>
        /// Primary is 0 and Secondary is 1, in declaration order.
        /// </summary>
        Primary,
        Secondary
    };
}
