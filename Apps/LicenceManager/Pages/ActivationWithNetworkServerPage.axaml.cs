/*
 * A wizard page that loads its markup on construction and makes its window size itself to fit the
 * page's content.
 */
#pragma warning disable AVLN3001

using MELVENIX.One.Licensing.Thales.LicenseManager.Components;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Pages
{
    public partial class ActivationWithNetworkServerPage : WizardPageBase
    {
        public ActivationWithNetworkServerPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Overrides the base page's sizing step for this page.
        /// </summary>
        protected override void SetWindowSize()
        {
            SetWindowToSizeToContent();
        }
    }
}
