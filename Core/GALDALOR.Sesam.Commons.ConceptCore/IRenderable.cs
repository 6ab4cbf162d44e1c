using OBBEBEX.One.Graphics;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Responsibility:Interface of Functionality object
/// 
/// Workspace object is responsible for managing one functionality.
/// </summary>
public interface IRenderable : IConcept
{
    /// <summary>
    /// Render visual representation of the graphic(s) model
    /// </summary>
    /// <param name="factory">The graphics factory to use when creating the graphics model</param>
    /// <param name="context">The context to use for attaching the created graphics models</param>
    /// <param name="options">Provides information the renderers can use to improve results</param>
    void Render(IGraphicsFactory factory, RenderContext context, RenderOptions options);

}
