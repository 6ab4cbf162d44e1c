/*
 * Exposes the input type that a node interface accepts.
 */
namespace MELVENIX.Sesam.Core.Workflow.Network
{
    public interface INodeInterface
    {
        Type InputType { get; }

    }
}
