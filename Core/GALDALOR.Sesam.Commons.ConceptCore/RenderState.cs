namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Highlight state for render engine
/// </summary>
public class RenderState
{
    /// <summary>
    /// Init-only, so the highlighted set is fixed once the state is built.
    /// </summary>
    public IEnumerable<IWorkspaceObject> HighlightedWorkspaceObjects { get; init; }

}
