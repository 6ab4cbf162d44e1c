using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
  /// <summary>
  /// The attribute is used to mark concepts that are implementing IRenderable
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class RenderableImplementationAttribute : Attribute
  {
    /// <summary>
    /// See IRenderable
    /// </summary>
    public RenderableImplementationKind Kind { get; }

    /// <summary>
    /// Constructs attribute instance
    /// </summary>
    /// <param name="kind">Value of IRenderableImplementation property</param>
    public RenderableImplementationAttribute(RenderableImplementationKind kind)
    {
      // The kind is fixed when the attribute is created and has no setter.
      this.Kind = kind;
    }
  }
}
