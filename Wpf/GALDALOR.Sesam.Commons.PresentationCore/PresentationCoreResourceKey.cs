using System.Windows;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
   /// <summary>
   /// General application wide resource keys for presentation infrastructure items. Use these for custom styles etc.
   /// </summary>
   public class PresentationCoreResourceKey : ComponentResourceKey
   {
      /// <summary>
      /// Anchored to this assembly's type; keys with equal dataType compare equal.
      /// </summary>
      public PresentationCoreResourceKey(object dataType) : base(typeof (PresentationCoreResourceKey), dataType)
      {
      }
   }
}
