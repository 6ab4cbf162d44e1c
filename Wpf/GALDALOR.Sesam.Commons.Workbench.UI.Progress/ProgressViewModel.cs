/*
 * Holds progress state that starts indeterminate with a default status text, with each setter
 * going through the base class's SetValue.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Progress
{
    public class ProgressViewModel: ObservableObject
    {
        private string statusText = "Operation in progress...";
        public string StatusText
        {
            get { return statusText; }
            set { SetValue(ref statusText, value); }
        }

        private double progressValue;

        public double ProgressValue
        {
            get { return progressValue; }
            set { SetValue(ref progressValue, value); }
        }

        private bool isIndeterminate = true;

        public bool IsIndeterminate
        {
            get { return isIndeterminate; }
            set { SetValue(ref isIndeterminate, value); }
        }

        public void SetProgress(double value)
        {
            // Switches to determinate before the value is set, so this one call is enough to leave
            // indeterminate mode.
            IsIndeterminate = false;
            ProgressValue = value;
        }

        public void SetIndeterminate()
        {
            // ProgressValue is left as it was.
            IsIndeterminate = true;
        }
    }
}
