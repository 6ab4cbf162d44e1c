namespace GALDALOR.Sesam.Commons.ConceptCore;

using System.Collections.Generic;
using OBBEBEX.One.Graphics;

/// <summary>
///     Contains a render context containing one or more models.
/// </summary>
public class RenderContext
{
    /// <summary>
    ///     An internal structure to make it possible to separate opaque and transparent models.
    /// </summary>
    private readonly Dictionary<object, Model> modelMap;

    /// <summary>
    ///     Initializes a new instance of the <see cref="RenderContext" /> class.
    /// </summary>
    public RenderContext()
    {

        // Every model lands in Models and in exactly one of the opaque or transparent lists.
        TransparentModels = new List<Model>();
        OpaqueModels = new List<Model>();
        Models = new List<Model>();
        modelMap = new Dictionary<object, Model>();
    }

    /// <summary>
    ///     Gets the models.
    /// </summary>
    public IList<Model> Models { get; private set; }

    /// <summary>
    ///     Gets the opaque models.
    /// </summary>
    public IList<Model> OpaqueModels { get; private set; }

    /// <summary>
    ///     Gets the transparent models.
    /// </summary>
    public IList<Model> TransparentModels { get; private set; }


    /// <param name="model">The model.</param>
    /// <param name="isTransparent">
    ///     If the model <paramref name="isTransparent" /> it is handled as a transparent model,
    ///     otherwise the model is opaque.
    /// </param>
    public void AddModel(Model model, bool isTransparent = false)
    {
        if (isTransparent)
        {
            TransparentModels.Add(model);
        }
        else
        {
            OpaqueModels.Add(model);
        }

        Models.Add(model);
    }

    /// <summary>
    /// Adds a model asuming that if any color is transparent, the whole model should be rendered as transparent
    /// </summary>
    /// <param name="model">The model.</param>
    /// <param name="color">A list of colors that will be used when the render to see possible transparency</param>
    public void AddModel(Model model, params Color[] color)
    {
        // Any alpha below 255 in any color marks the whole model transparent; no colors means
        // opaque.
        bool isTransparent = false;
        foreach (Color c in color)
        {
            if (c.A < 255) { isTransparent = true; }
        }
        AddModel(model, isTransparent);
    }

}
