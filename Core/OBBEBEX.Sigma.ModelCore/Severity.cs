namespace OBBEBEX.Sigma.ModelCore
{
    /// <summary>
    /// Describes validation error severity.
    /// </summary>
    public enum Severity
    {
        /// <summary>
        /// Error is the default value, and it is the one used when a message has no severity
        /// prefix.
        /// </summary>
        Error,
        Warning,
        Information
    }
}
