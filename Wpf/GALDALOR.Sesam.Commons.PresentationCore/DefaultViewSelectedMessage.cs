/*
 * Message naming the view chosen as default and whether it should reload.
 */
namespace GALDALOR.Sesam.Commons.PresentationCore
{
   public sealed record DefaultViewSelectedMessage(IContentViewModel ActivatedViewModel, bool ShouldReload)
   {
   }
}
