/*
 * Property item that carries four extra strings, the paths and format strings for column and row
 * headers, alongside the base PropertyTools descriptor data. It adds no behavior of its own.
 */
using System.ComponentModel;
using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public class ConceptTablePropertyItem : PropertyItem
  {
    public string ColumnHeaderPath { get; set; }
    public string RowHeaderPath { get; set; }
    public string ColumnHeaderFormatString { get; set; }
    public string RowHeaderFormatString { get; set; }

    public ConceptTablePropertyItem(PropertyDescriptor propertyDescriptor, PropertyDescriptorCollection propertyDescriptors)
      : base(propertyDescriptor, propertyDescriptors)
    { }
  }
}
