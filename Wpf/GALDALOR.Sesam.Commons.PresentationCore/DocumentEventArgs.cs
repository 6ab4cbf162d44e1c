namespace GALDALOR.Sesam.Commons.PresentationCore
{
   public class DocumentEventArgs : EventArgs
   {
      /// <summary>
      /// Document may be null and can be set after construction.
      /// </summary>
      public IDocumentViewModel? Document { get; set; }
   }
}
