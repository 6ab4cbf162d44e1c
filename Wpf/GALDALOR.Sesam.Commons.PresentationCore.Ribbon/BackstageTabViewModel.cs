/*
 * Ribbon backstage tab model that adds a header and an arbitrary content object to the base
 * control state. Both properties write through the inherited SetValue, passing the property name.
 */
namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon
{
    public class BackstageTabViewModel : ControlViewModel
    {
        private object content;
        private string header;

        public BackstageTabViewModel(string id)
            : base(id)
        {
        }

        public object Content
        {
            get
            {
                return content;
            }

            set
            {
                SetValue(ref content, value, nameof(Content));
            }
        }

        public string Header
        {
            get
            {
                return header;
            }

            set
            {
                SetValue(ref header, value, nameof(Header));
            }
        }
    }
}
