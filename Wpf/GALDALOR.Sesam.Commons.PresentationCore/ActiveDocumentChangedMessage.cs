/*
 * Message announcing which document view model has become the active one.
 */
namespace GALDALOR.Sesam.Commons.PresentationCore
{
   public class ActiveDocumentChangedMessage : DocumentMessage
   {
      public ActiveDocumentChangedMessage(IDocumentViewModel doc)
         : base(doc)
      {
      }
   }
}
