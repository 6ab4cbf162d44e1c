namespace GALDALOR.Sesam.Commons.PresentationCore
{
   /// <summary>
   /// View model for a toolbar separator.
   /// </summary>
   public class ToolBarSeparatorViewModel : ToolBarItemViewModel { }
}
