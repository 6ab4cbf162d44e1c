namespace GALDALOR.Sesam.Commons.PresentationCore
{
   /// <summary>
   /// General base view model for tool bar items.
   /// </summary>
   public abstract class ToolBarItemViewModel
   {
      /// <summary>
      /// Gets or sets the description.
      /// </summary>
      public string? Description { get; set; }

      /// <summary>
      /// Gets the Automation ID
      /// </summary>
      public string? AutomationId { get; set; }
   }
}
