namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// The culture used for formatting.
/// </summary>
public enum Culture
{
    /// <summary>
    /// Local is the default value, since it comes first.
    /// </summary>
    Local,
    Invariant
}
