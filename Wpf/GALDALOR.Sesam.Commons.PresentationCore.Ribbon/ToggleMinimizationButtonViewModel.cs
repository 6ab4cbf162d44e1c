
/*
 * A ribbon button identified by an id that adds nothing to ButtonBaseViewModel.
 */
namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon
{
    public class ToggleMinimizationButtonViewModel : ButtonBaseViewModel
    {
        public ToggleMinimizationButtonViewModel(string id)
            : base(id)
        {
            
        }
    }
}
