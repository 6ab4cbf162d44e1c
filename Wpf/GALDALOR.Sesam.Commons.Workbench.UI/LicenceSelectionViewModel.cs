/*
 * Drives a fixed-size, topmost licence selection dialog that callers fill through AddLicenses.
 * Submitting is allowed only while at least one entry is both enabled and marked for use, and
 * SelectedLicenceKeys returns the names of exactly those entries. HasSelectedLicences is
 * re-announced only from AddLicenses and LicenceSelectionChangedCommand, so the view has to invoke
 * that command whenever a tick changes. The documentation command opens a help file found relative
 * to the executable directory.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class LicenceSelectionViewModel : DialogViewModel
    {
        public enum LocalizationKeys
        {
            Title
        }

        private readonly IApplicationConstants applicationConstants;
        private readonly IHelpService helpService;
        private bool doNotShowAgain;
        public ImageSource DocHelpIcon { get; }

        public bool HasSelectedLicences
        {
            // Null entries are skipped, and the same filter as SelectedLicenceKeys is used, so
            // this is true exactly when that sequence is non-empty.
            get { return Licences.Any(f => f != null && f.UseLicence && f.IsEnabled); }
        }

        public IEnumerable<string> SelectedLicenceKeys
        {
            // Lazy query, evaluated anew on each enumeration; e.g. entries A (enabled, used), B
            // (disabled) and C (enabled, not used) yield only "A".
            get { return Licences.Where(f => f != null && f.UseLicence && f.IsEnabled).Select(f => f.Name); }
        }

        public bool DoNotShowAgain
        {
            get { return doNotShowAgain; }
            // The flag is only stored and announced here; nothing in this class reads it.
            set { SetValue(ref doNotShowAgain, value); }
        }

        public ICommand LicenceSelectionChangedCommand { get; }
        public ICommand OpenDocumentationCommand { get; }

        public ObservableCollection<LicenceEntry> Licences { get; }

        public LicenceSelectionViewModel(ILocalizationService localizationService,
            IPresentationPreferences presentationPreferences, IApplicationConstants applicationConstants, IHelpService helpService)
            : base(localizationService, presentationPreferences, true, true)
        {
            Licences = new ObservableCollection<LicenceEntry>();
            this.applicationConstants = applicationConstants;
            this.helpService = helpService;
            Title = this.GetLocalizedString(LocalizationKeys.Title);
            // With WidthAndHeight the content decides the final size, and the Width and Height
            // below are only starting values.
            SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            Width = 600;
            Height = 300;
            DocHelpIcon = IconProvider.GetIcon(GetType().Assembly, "Help");
            WindowConfiguration = new DialogWindowConfiguration
            {
                ResizeMode = System.Windows.ResizeMode.NoResize,
                ShowInTaskbar = true,
                ShowActivated = true,
                Topmost = true,
                WindowStyle = System.Windows.WindowStyle.SingleBorderWindow
            };
            LicenceSelectionChangedCommand = new DelegateCommand(OnLicenceSelectionChanged);
            OpenDocumentationCommand = new DelegateCommand(OnOpenDocumentation);
        }

        protected override bool CanSubmit()
        {
            return HasSelectedLicences;
        }

        public void AddLicenses(IEnumerable<LicenceEntry> licenses)
        {
            foreach (var license in licenses)
            {
                Licences.Add(license);
            }
            // Raised once after the whole batch rather than once per entry; an empty sequence
            // still raises it.
            RaisePropertyChanged(nameof(HasSelectedLicences));
        }

        private void OnLicenceSelectionChanged()
        {
            RaisePropertyChanged(nameof(HasSelectedLicences));
        }

        private void OnOpenDocumentation()
        {
            var path = Path.Combine(ApplicationUtilities.GetExecutableDirectory(),
                applicationConstants.HelpLicences);
            // When no help service was supplied, nothing opens, but the path is still built, so
            // HelpLicences is read either way.
            helpService?.OpenHelp(path);
        }
    }
}
