namespace GALDALOR.Sesam.Commons.PresentationCore
{
   public abstract class DocumentMessage
   {
      /// <summary>
      /// Document is set only here and has no public setter.
      /// </summary>
      protected DocumentMessage(IDocumentViewModel document)
      {
         this.Document = document;
      }

      public IDocumentViewModel Document { get; private set; }
   }
}
