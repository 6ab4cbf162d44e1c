/*
 * Defines two PropertyTools property-grid item types: ButtonPropertyItem, a grid entry that
 * carries a command name, an action handler and a button caption instead of a real property, and
 * DataGridPropertyItem, an ordinary property entry with extra settings for showing it as a data
 * grid. The button item meets the PropertyItem base constructor with a placeholder descriptor and
 * an empty descriptor collection.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using PropertyTools.Wpf;
using ErrorEntry = OBBEBEX.Sigma.ModelCore.ErrorEntry;
using Severity = OBBEBEX.Sigma.ModelCore.Severity;


namespace GALDALOR.Sesam.Commons.Workbench.UI
{
      public class ButtonPropertyItem : PropertyItem
      {
          /// <summary>
          /// The command name is also used as the name of the placeholder descriptor.
          /// </summary>
          public ButtonPropertyItem(string commandName, string actionHandler, string buttonText) : base(new NullPropertyDescriptor(commandName), new PropertyDescriptorCollection(null))
          {
              CommandName = commandName;
              ActionHandler = actionHandler;
              ButtonText = buttonText;
              // Always true for this type, since no other code path sets it.
              IsButton = true;
          }
  
          public string CommandName { get; }
          public string ActionHandler { get; }
          public string ButtonText { get; }
          public bool IsButton { get; }
  
          /// <summary>
          /// Placeholder descriptor with no attributes: it is read-only and typed as object, always
          /// returns null, ignores resets and writes, and is never serialized.
          /// </summary>
          private class NullPropertyDescriptor(string name) : PropertyDescriptor(name, null)
          {
              public override Type ComponentType => typeof(object);
  
              public override bool IsReadOnly => true;
  
              public override Type PropertyType => typeof(object);
  
              public override bool CanResetValue(object component)
              {
                  return false;
              }
  
              public override object GetValue(object component)
              {
                  return null;
              }
  
              public override void ResetValue(object component)
              {
              }
  
              public override void SetValue(object component, object value)
              {
              }
  
              public override bool ShouldSerializeValue(object component)
              {
                  return false;
              }
          }
      }
  
      public class DataGridPropertyItem : PropertyItem
      {
          public DataGridPropertyItem(PropertyDescriptor propertyDescriptor, PropertyDescriptorCollection propertyDescriptors) : base(propertyDescriptor, propertyDescriptors)
          {
          }

          /// <summary>
          /// Grid layout options cover header paths and format strings for columns and rows,
          /// editing modes, item wrapping, the RefreshTriggers string collection (null until
          /// assigned) and expand behaviour; all are plain settable properties that start at their
          /// type defaults.
          /// </summary>
          public string ColumnHeaderPath { get; set; }
          public string RowHeaderPath { get; set; }
          public string ColumnHeaderFormatString { get; set; }
          public string RowHeaderFormatString { get; set; }
          public bool CanMultipleEdit { get; set; }
          public bool CanEditByGroup { get; set; }
          public bool WrapItems { get; set; }
          public Collection<string> RefreshTriggers { get; set; }
          public bool IsExpandable { get; set; }
          public bool DefaultExpanded { get; set; }
      }
}
