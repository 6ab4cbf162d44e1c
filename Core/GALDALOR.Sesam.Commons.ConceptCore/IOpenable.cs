namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Interface for objects that can be opened.
/// </summary>
public interface IOpenable
{
    /// <summary>
    /// Call this before Open to check that opening is allowed.
    /// </summary>
    bool CanOpen();

    void Open();
}
