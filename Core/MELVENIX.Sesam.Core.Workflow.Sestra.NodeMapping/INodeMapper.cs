namespace MELVENIX.Sesam.Core.Workflow.Sestra.NodeMapping;

/// <summary>
/// Application of node sets and assignments of arbitrary objects of generic type T to nodes.
/// </summary>
/// <typeparam name="T">Type to be assigned.</typeparam>
public interface INodeMapper<T>
{
    /// <summary>
    /// Find the assigned value for a specific node (or node set) id.
    /// </summary>
    /// <param name="internalNodeId">Node (or node set) id.</param>
    /// <returns>Value assigned to the nodeset id given.</returns>
    T FindAssignedObjectForNode(int internalNodeId);

    /// <summary>
    /// Get the default object assignment, if any.
    /// </summary>
    /// <returns>Default assignment.</returns>
    T GetDefaultObject();
}
