using System.Windows;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
   /// <summary>
   /// General application wide resource keys for presentation infrastructure items. Use these for custom styles etc.
   /// </summary>
   public class ViewModelTemplateKey : TemplateKey
   {
      /// <summary>
      /// Always a DataTemplate key; keys with the same data type compare equal.
      /// </summary>
      public ViewModelTemplateKey(object dataType) : base(TemplateType.DataTemplate, dataType)
      {
      }
   }
}
