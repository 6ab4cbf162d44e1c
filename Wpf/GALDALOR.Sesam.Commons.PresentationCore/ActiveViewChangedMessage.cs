/*
 * Message carrying the newly activated view and the view it replaced.
 */
namespace GALDALOR.Sesam.Commons.PresentationCore
{
   public sealed record ActiveViewChangedMessage(IContentViewModel ActivatedView, IContentViewModel DeactivatedView)
   {
   }
}
