using OBBEBEX.One.Graphics;

#nullable enable

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization
{
    /// <summary>
    /// Special model implementation. Used when mixing transparent and opaque models. Opaque models must be drawn before transparent ones.
    /// </summary>
    public class SimpleTransparencyCompositeModel : CompositeModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleTransparencyCompositeModel"/> class.
        /// </summary>
        /// <param name="factory">factory.</param>
        public SimpleTransparencyCompositeModel(IGraphicsFactory factory)
            : base(factory)
        {
            // Adding opaque before transparent keeps the opaque models drawn first, as blending
            // needs.
            OpaqueModels = new CompositeModel(factory);
            TransparentModels = new CompositeModel(factory);
            Add(OpaqueModels);
            Add(TransparentModels);
        }

        /// <summary>
        /// Gets composite model containing opaque models.
        /// </summary>
        public CompositeModel OpaqueModels { get; private set; }

        /// <summary>
        /// Gets composite model containing (some) transparent models.
        /// </summary>
        public CompositeModel TransparentModels { get; private set; }
    }
}
