using System.Windows;
using System.Windows.Data;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
   /// <summary>
   /// View model for combo box.
   /// </summary>
   public class ToolBarComboBoxViewModel : ToolBarItemViewModel
   {
      /// <summary>
      /// Gets or sets the data context for the combo box.
      /// </summary>
      public object? DataContext { get; set; }

      /// <summary>
      /// Gets or sets the selected item path.
      /// </summary>
      public string? SelectedItemPath { get; set; }

      /// <summary>
      /// Gets or sets the items source path.
      /// </summary>
      public string? ItemsSourcePath { get; set; }

      /// <summary>
      /// Gets or sets the item converter.
      /// </summary>
      public IValueConverter? ItemConverter { get; set; }

      /// <summary>
      /// Gets or sets the item template.
      /// </summary>
      public DataTemplate? ItemTemplate { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether this instance is editable.
      /// </summary>
      public bool IsEditable { get; set; }

      /// <summary>
      /// Gets or sets the minimum width.
      /// </summary>
      public double MinWidth { get; set; }
   }
}
