namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// The different actions for workspace changes.
/// </summary>
public enum WorkspaceChangeAction
{
    /// <summary>
    /// Opened is the default value, since it comes first.
    /// </summary>
    Opened,
    Closing,
    Closed,
    Saved,
    Modified
}
