/*
 * Carries no data; an instance of this type is itself the whole message.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class UlsTerminateMessage
    {
    }
}
