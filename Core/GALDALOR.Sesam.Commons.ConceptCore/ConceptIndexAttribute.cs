using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
  /// <summary>
  /// The ConceptIndexAttribute is used to identify the ordering of concepts in the Concepts concept.
  /// This ordering is used by the type-coverters to set the order of concepts in the 
  /// Available Concepts user control in the EUI. This feature is only used when the TypeConverter 
  /// ConceptTypeConverter is used as the TypeConverter for concepts of type ConStructuralConcept.
  /// </summary>
  public class ConceptIndexAttribute : Attribute
  {
    /// <summary>
    /// Instantiates a new instance of a ConceptIndexAttribute.
    /// </summary>
    /// <param name="index">The index to show in the Available Concepts.</param>
    public ConceptIndexAttribute(int index)
    {
      Index = index;
    }

    /// <summary>
    /// The index of a concept. Read/Write serializable property.
    /// </summary>
    public int Index { get; set; }

    /// <summary>
    /// Gets the index for the given type.
    /// </summary>
    /// <param name="type"></param>
    /// <returns>Index value if attribute was set, or 0.</returns>
    public static int GetIndex(Type type)
    {
      // Only attributes declared directly on the type are read; an index set on a base class is
      // not inherited by this lookup.
      var attributes = type.GetCustomAttributes(typeof(ConceptIndexAttribute), false);
      if (attributes.Length == 0)
      {
        // Types without the attribute all share index 0, so they sort together with any concept
        // explicitly given index 0.
        return 0;
      }
      else
      {
        // At most one attribute is expected here; if several were present, only the first returned
        // by reflection is used.
        return ((ConceptIndexAttribute)attributes[0]).Index;
      }
    }
  }
}
