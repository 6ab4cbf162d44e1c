using System.Windows;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
   /// <summary>
   /// Template keys for the different tool bar tool views.
   /// </summary>
   public class ToolBarResourceKeys
   {
      /// <summary>
      /// Runs once before first use, so each key is one shared instance. Template keys compare by
      /// data type, so a DataTemplate keyed in XAML with the same view model type matches these.
      /// </summary>
      static ToolBarResourceKeys()
      {
         ButtonTemplateKey = new ViewModelTemplateKey(typeof(ToolBarButtonViewModel));
         ComboBoxTemplateKey = new ViewModelTemplateKey(typeof(ToolBarComboBoxViewModel));
         RadioButtonTemplateKey = new ViewModelTemplateKey(typeof(ToolBarRadioButtonViewModel));
         ToggleButtonTemplateKey = new ViewModelTemplateKey(typeof(ToolBarToggleButtonViewModel));
         SeparatorTemplateKey = new ViewModelTemplateKey(typeof(ToolBarSeparatorViewModel));

         // The selector key reuses the data-template key type, keyed by the selector's own type.
         ItemTemplateSelectorKey = new ViewModelTemplateKey(typeof(ToolBarTemplateSelector));
      }

      /// <summary>
      /// Gets or sets the button template key.
      /// </summary>
      public static ResourceKey ButtonTemplateKey { get; private set; }

      /// <summary>
      /// Gets or sets the combo box template key.
      /// </summary>
      public static ResourceKey ComboBoxTemplateKey { get; private set; }

      /// <summary>
      /// Gets or sets the item template selector key.
      /// </summary>
      public static ResourceKey ItemTemplateSelectorKey { get; private set; }

      /// <summary>
      /// Gets or sets the radio button template key.
      /// </summary>
      public static ResourceKey RadioButtonTemplateKey { get; private set; }

      /// <summary>
      /// Gets or sets the separator template key.
      /// </summary>
      public static ResourceKey SeparatorTemplateKey { get; private set; }

      /// <summary>
      /// Gets or sets the toggle button template key.
      /// </summary>
      public static ResourceKey ToggleButtonTemplateKey { get; private set; }
   }
}
