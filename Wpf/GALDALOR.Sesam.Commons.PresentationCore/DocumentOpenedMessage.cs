namespace GALDALOR.Sesam.Commons.PresentationCore
{
   public class DocumentOpenedMessage : DocumentMessage
   {
      /// <summary>
      /// Carries the document passed in; adds nothing to DocumentMessage.
      /// </summary>
      public DocumentOpenedMessage(IDocumentViewModel doc) : base(doc)
      {
      }
   }
}
