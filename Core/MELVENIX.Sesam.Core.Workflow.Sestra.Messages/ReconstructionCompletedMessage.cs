/*
 * Carries no data; receiving an instance of this type is the whole message.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class ReconstructionCompletedMessage
    {
    }
}
