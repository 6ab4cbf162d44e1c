/*
 * Exposes the output service's text and the output view's font family and size for binding. Each
 * getter reads the live value from its service on every call. When an OutputChangedMessage
 * arrives, a change notification for Output makes bindings fetch the current text again.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public class OutputViewModel : ToolViewModel
    {
        private readonly IPresentationPreferences presentationPreferences;
        private readonly IOutputService outputService;

        private enum LocalizationKeys
        {
            Title
        }

        public OutputViewModel(ILocalizationService localizationService, IEventAggregator eventAggregator, IOutputService outputService, IPresentationPreferences presentationPreferences)
            : base(localizationService)
        {
            this.outputService = outputService;
            this.presentationPreferences = presentationPreferences;

            // The message content is not used. Raising PropertyChanged is enough, because Output
            // always returns the service's current text.
            eventAggregator.Subscribe<OutputChangedMessage>(msg => RaisePropertyChanged(nameof(Output)));

            Title = this.GetLocalizedString(LocalizationKeys.Title);
        }

        public string Output => outputService.Output;
        
        public string FontFamily => presentationPreferences.OutputViewFontFamily;

        public double FontSize => presentationPreferences.OutputViewFontSize;
    }
}
