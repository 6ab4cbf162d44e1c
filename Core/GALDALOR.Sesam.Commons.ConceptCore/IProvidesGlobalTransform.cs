using OBBEBEX.One.Geometry;
using GALDALOR.Commons.ModelCore;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Interface for concepts that support a global transform.
/// </summary>
public interface IProvidesGlobalTransform : IReferencableConcept
{
    /// <summary>
    /// Tries to get the transform from visual input to global coordinates.
    /// </summary>
    /// <param name="lengthUnit">the desired input length unit</param>
    /// <param name="transform">the resulting transform if the return value is true, undefined otherwise</param>
    /// <returns>true if the concept has a visual input to global transformation that can be expressed in the provided unit</returns>
    /// 
    /// <remarks>
    /// This method does not filter concepts based on execution dependency.
    /// For example, an upstream renderable might return true if executed, but the renderable that provides the global transform will
    /// not return true until executed successfully.
    /// </remarks>
    bool TryGetVisualInputToGlobalTransform(Length lengthUnit, out Matrix3D transform);
}
