using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Defines the interface required by all executable workspace objects.
/// </summary>
public interface IWorkspaceObject : IRelationalObject
{
    /// <summary>
    /// Called when this object is attached.
    /// </summary>
    void OnAttached();

    /// <summary>
    /// Called when this object is detached the parent.
    /// </summary>
    /// <param name="oldParent">The old parent.</param>
    void OnDetached(IWorkspaceObject oldParent);

    /// <summary>
    /// Called before this object is detached from the workspace.
    /// </summary>
    void OnDetaching();

    /// <summary>
    /// Called when the workspace is about to closed.
    /// </summary>
    void OnClosing();

    /// <summary>
    /// Returns the Workspace model for this object.
    /// </summary>
    /// <returns>The workspace model.</returns>
    WorkspaceBase GetWorkspace();
}
