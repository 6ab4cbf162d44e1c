using OBBEBEX.One.Graphics;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Enumerates the kinds of rendering available.
/// </summary>
public enum RenderableImplementationKind
{
    /// <summary>
    /// Marker rendering lets the renderer place marker points for representing the
    /// location of this renderable.
    /// </summary>
    Marker,

    /// <summary>
    /// Functional rendering lets the renderer produce a detailed visual representation of
    /// this renderable.
    /// </summary>
    /// <seealso cref="IGraphicsFactory"/>
    Functional
}
