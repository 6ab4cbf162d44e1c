/*
 * Wizard page whose constructor loads its Avalonia markup and whose sizing override asks the base
 * page for a fixed-size window.
 */
#pragma warning disable 105
#pragma warning disable 414
#pragma warning disable 649
#pragma warning disable 1591
#pragma warning disable 1998
#pragma warning disable 8632
#pragma warning disable 8669
#pragma warning disable 8767
#pragma warning disable 8618
using System.Diagnostics.CodeAnalysis;
using global::Avalonia;
using global::Avalonia.Controls;
using global::Avalonia.Controls.Primitives;
using global::Avalonia.Data.Core;
using global::Avalonia.Markup.Xaml;
using global::Avalonia.Markup.Xaml.Styling;
using global::Avalonia.Media;
namespace MELVENIX.One.Licensing.Thales.LicenseManager.Pages;

public partial class NetworkWizardPage : WizardPageBase
{
    public NetworkWizardPage()
    {
        // Loads the page's markup, so the controls it declares exist once construction returns.
        this.InitializeComponent();
    }

    /// <summary>
    /// Override of the base page's sizing hook, which this page answers through the base class's
    /// fixed-size helper.
    /// </summary>
    protected override void SetWindowSize()
    {
        this.SetWindowToFixedSize();
    }
}

#pragma warning restore 105
#pragma warning restore 414
#pragma warning restore 649
#pragma warning restore 1591
#pragma warning restore 1998
#pragma warning restore 8632
#pragma warning restore 8669
#pragma warning restore 8767
#pragma warning restore 8618
