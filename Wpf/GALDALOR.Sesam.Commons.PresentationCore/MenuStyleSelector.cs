using System.Windows;
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
   /// <summary>
   /// Template selector which selects a style for a selected menu view model.
   /// </summary>
   public class MenuStyleSelector : StyleSelector
   {
      public Style? MenuItemStyle { get; set; }
      public Style? SeparatorStyle { get; set; }

      /// <summary>
      /// Items that are neither separators nor menu items fall back to the base selector's style.
      /// </summary>
      public override Style? SelectStyle(object item, DependencyObject container)
      {
         if (item is MenuSeparatorViewModel)
         {
            return this.SeparatorStyle;
         }

         if (item is MenuItemViewModel)
         {
            return this.MenuItemStyle;
         }

         return base.SelectStyle(item, container);
      }
   }
}
