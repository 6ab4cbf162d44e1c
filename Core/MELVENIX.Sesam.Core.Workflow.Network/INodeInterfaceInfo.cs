namespace MELVENIX.Sesam.Core.Workflow.Network;

/// <summary>
/// This interface provides information about the input and output types for a node interface.
/// </summary>
public interface INodeInterfaceInfo
{
    /// <summary>
    /// Gets the input for a node interface.
    /// </summary>
    /// <returns></returns>
    IEnumerable<Type> Inputs { get; }

    /// <summary>
    /// Gets the output for a node interface.
    /// </summary>
    /// <returns></returns>
    IEnumerable<Type?> Outputs { get; }

    /// <summary>
    /// Only interfaces that take an input.
    /// </summary>
    IEnumerable<INodeInterface> Interfaces { get; }
}
