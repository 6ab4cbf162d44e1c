/*
 * Wraps an array of ULS code check results so they are passed as one message.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class UlsCodeCheckResults
    {
        public UlsCodeCheckResult[] Results { get; set; }
    }
}
