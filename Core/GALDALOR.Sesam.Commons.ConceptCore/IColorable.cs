namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Color interface.
/// </summary>
public interface IColorable
{
    /// <summary>
    /// Color of this concept.
    /// </summary>
    Color Color { get; }
}
