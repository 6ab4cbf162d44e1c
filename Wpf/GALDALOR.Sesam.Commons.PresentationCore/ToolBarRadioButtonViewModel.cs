namespace GALDALOR.Sesam.Commons.PresentationCore
{
   /// <summary>
   /// View model for toolbar toggle radio.
   /// </summary>
   public class ToolBarRadioButtonViewModel : ToolBarToggleButtonViewModel
   {
      /// <summary>
      /// Gets or sets the name of the group.
      /// </summary>
      public string? GroupName { get; set; }

      /// <summary>
      /// Gets or sets the value the instance should have for it to be checked.
      /// </summary>
      public object? CheckedValue { get; set; }
   }
}
