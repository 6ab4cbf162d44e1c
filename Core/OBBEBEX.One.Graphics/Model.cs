// Stand-in for the scene graph that concepts render into. The renderer itself is not part of this
// tree; these types only carry what the concepts create.
namespace OBBEBEX.One.Graphics
{
    /// <summary>A node of a 3D scene.</summary>
    public abstract partial class Model
    {
    }

    /// <summary>Creates the scene models that renderable concepts add to a render context.</summary>
    public partial interface IGraphicsFactory
    {
    }
}
