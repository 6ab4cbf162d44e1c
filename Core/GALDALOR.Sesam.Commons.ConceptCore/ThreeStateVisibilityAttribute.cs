using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
  /// <summary>
  /// The attribute is used to mark concepts that support three-state visibility
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class ThreeStateVisibilityAttribute : Attribute
  {
    /// <summary>
    /// See IVisibleInScene3D
    /// </summary>
    public bool ExplicitHalfVisibilityNotAllowed { get; set; }

    /// <summary>
    /// See IVisibleInScene3D
    /// </summary>
    public bool ThreeStateVisibility { get; set; }

    /// <summary>
    /// Constructs attribute instance
    /// </summary>
    public ThreeStateVisibilityAttribute()
    {
      // The default constructor turns on three-state visibility and allows explicit half
      // visibility.
      ThreeStateVisibility = true;
      ExplicitHalfVisibilityNotAllowed = false;
    }

    /// <summary>
    /// Constructs attribute instance
    /// </summary>
    /// <param name="explicitHalfVisibilityNotAllowed">Value of IVisibleInScene3D property</param>
    public ThreeStateVisibilityAttribute(bool explicitHalfVisibilityNotAllowed)
    {
      // Both constructors set ThreeStateVisibility to true; only the half-visibility flag comes
      // from the caller.
      ThreeStateVisibility = true;
      ExplicitHalfVisibilityNotAllowed = explicitHalfVisibilityNotAllowed;
    }
  }
}
