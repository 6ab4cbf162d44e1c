namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    /// <summary>
    /// Interface for providing a unique entity reference.
    /// </summary>
    public interface IEntityReferenceProvider
    {
        /// <summary>
        /// Gets the unique entity reference identifier.
        /// </summary>
        string EntityReference { get; }
    }
}
