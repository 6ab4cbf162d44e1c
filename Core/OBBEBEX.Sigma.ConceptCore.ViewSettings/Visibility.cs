namespace OBBEBEX.Sigma.ConceptCore.ViewSettings
{
    /// <summary>
    /// Enumeration of possible visibility states.
    /// </summary>
    public enum Visibility
    {
        /// <summary>
        /// Hidden is the default value of this enum, since it comes first.
        /// </summary>
        Hidden,
        HalfVisible,
        Visible
    }
}
