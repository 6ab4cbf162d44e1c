namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// Signals completion of a single gRPC member check execution.
    /// </summary>
    public class MemberCheckGrpcCompletedMessage
    {
        /// <summary>
        /// Gets or sets a value indicating whether the gRPC member check completed successfully.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets a status text.
        /// </summary>
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the zero-based run index.
        /// </summary>
        public int RunIndex { get; set; }
    }
}
