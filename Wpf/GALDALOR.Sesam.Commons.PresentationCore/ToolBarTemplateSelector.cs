/*
 * Picks a toolbar item template from settable template properties according to the runtime type of
 * the item view model. An unset property yields null.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
   /// <summary>
   /// Template selector for <see cref="ToolBarViewModel"/> item types.
   /// </summary>
   public class ToolBarTemplateSelector : DataTemplateSelector
   {
      public DataTemplate? ButtonTemplate { get; set; }
      public DataTemplate? ComboBoxTemplate { get; set; }
      public DataTemplate? RadioButtonTemplate { get; set; }
      public DataTemplate? SeparatorTemplate { get; set; }
      public DataTemplate? ToggleButtonTemplate { get; set; }

      public override DataTemplate? SelectTemplate(object item, DependencyObject container)
      {
         // Order matters: the radio button type derives from the toggle button type, which derives
         // from the button type, so the most derived checks come first. Reversed, a radio button
         // would receive the button template.
         if (item is ToolBarSeparatorViewModel)
         {
            return this.SeparatorTemplate;
         }
         if (item is ToolBarRadioButtonViewModel)
         {
            return this.RadioButtonTemplate;
         }
         if (item is ToolBarToggleButtonViewModel)
         {
            return this.ToggleButtonTemplate;
         }
         if (item is ToolBarButtonViewModel)
         {
            return this.ButtonTemplate;
         }
         if (item is ToolBarComboBoxViewModel)
         {
            return this.ComboBoxTemplate;
         }
         // Any other item, including null, goes to the base selector.
         return base.SelectTemplate(item, container);
      }
   }
}
