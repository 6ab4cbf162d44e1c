namespace GALDALOR.Sesam.Commons.PresentationCore
{
   /// <summary>
   /// View model for a toggle button.
   /// </summary>
   public class ToolBarToggleButtonViewModel : ToolBarButtonViewModel
   {
      /// <summary>
      /// Gets or sets the data context.
      /// </summary>
      public object? DataContext { get; set; }

      /// <summary>
      /// Gets or sets whether is checked path.
      /// </summary>
      public string? IsCheckedPath { get; set; }
   }
}
