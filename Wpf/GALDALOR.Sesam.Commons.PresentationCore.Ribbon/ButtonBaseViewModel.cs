/*
 * Abstract base for ribbon buttons that adds the display text for a shortcut to the shared control
 * state. ButtonViewModel and PopupButtonViewModel derive from it.
 */
namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon
{
    public abstract class ButtonBaseViewModel : ControlViewModel
    {
        private string inputGestureText;

        protected ButtonBaseViewModel(string id)
            : base(id)
        {
        }

        public string InputGestureText
        {
            get
            {
                return inputGestureText;
            }

            set
            {
                SetValue(ref inputGestureText, value, nameof(InputGestureText));
            }
        }
    }
}
