/*
 * Fills a fixed-size about dialog with text and an image read from the entry assembly's metadata,
 * meaning the executable that started the process rather than this library. Every value is
 * computed once in the constructor and exposed through read-only properties for binding.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.Windows.Media;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public class AboutViewModel : DialogViewModel
    {
        public AboutViewModel(ILocalizationService localizationService, IPresentationPreferences presentationPreferences) : base(localizationService, presentationPreferences, false, true)
        {
            Assembly assembly = Assembly.GetEntryAssembly();

            // Window
            this.Width = 550;
            this.Height = 340;

            // Content
            this.ProductImage = IconProvider.GetIcon(assembly, "AboutImage");
            this.Copyright = assembly.GetLegalCopyright();
            this.ProductName = assembly.GetProductName();
            // Fills the version format string with two separate arguments: the Sesam version
            // string and the revision component of the assembly version.
            this.Version = this.FormatLocalizedString(AboutViewModel.LocalizationKeys.VersionFormatString, assembly.GetSesamVersionString(), assembly.GetName().Version.Revision);
            this.ProductDescription = assembly.GetDescription();
            // The build date is formatted with the invariant culture, so the month name is in
            // English whatever the UI language; only the surrounding format string is localized.
            this.ReleaseDate = this.FormatLocalizedString(AboutViewModel.LocalizationKeys.ReleaseDateFormatString, assembly.GetBuildDateTime().ToString("dd MMMM yyyy", CultureInfo.InvariantCulture));
            // Must run after ProductName is assigned above, because the title is formatted from
            // it.
            this.Title = this.FormatLocalizedString(AboutViewModel.LocalizationKeys.TitleFormatString, this.ProductName);
        }

        public string Copyright { get; private set; }
        public string HomePage { get; private set; }
        public string ProductDescription { get; private set; }
        public string ProductFamily { get; private set; }
        public bool IsProductFamilySpecified { get { return this.ProductFamily != null; } }
        public ImageSource ProductImage { get; private set; }
        public string ProductName { get; private set; }
        public string ReleaseDate { get; private set; }
        public string Version { get; private set; }

        private enum LocalizationKeys
        {
            // Must be same indices as the RC localization keys
            ReleaseDateFormatString = 0,
            TitleFormatString       = 1,
            VersionFormatString     = 2
        }
    }
}
