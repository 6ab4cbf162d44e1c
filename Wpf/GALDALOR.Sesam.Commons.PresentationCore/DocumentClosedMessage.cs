namespace GALDALOR.Sesam.Commons.PresentationCore
{
   /// <summary>
   /// Carries the document passed in; adds nothing to DocumentMessage.
   /// </summary>
   public class DocumentClosedMessage : DocumentMessage
   {
      public DocumentClosedMessage(IDocumentViewModel doc) : base(doc)
      {
      }
   }
}
