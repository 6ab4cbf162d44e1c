using System;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
   /// <summary>
   /// The event arguments passed to an event arising from a content view.
   /// </summary>
   public class ContentEventArgs : EventArgs
   {
      /// <summary>
      /// Gets or sets the content view model associated with the event arising from the view.
      /// </summary>
      /// <value>
      /// The Content view model
      /// </value>
      public IContentViewModel? Content { get; set; }
   }
}
