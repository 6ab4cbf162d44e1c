namespace GALDALOR.Sesam.Commons.PresentationCore
{
   public class DocumentClosingMessage : DocumentMessage
   {
      public DocumentClosingMessage(IDocumentViewModel document)
         : base(document)
      {
      }

      /// <summary>
      /// Cancel starts false and is the only settable member of this message.
      /// </summary>
      public bool Cancel { get; set; }
   }
}
