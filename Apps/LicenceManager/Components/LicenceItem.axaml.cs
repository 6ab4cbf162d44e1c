/*
 * Backs an Avalonia user control whose constructor loads its XAML-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Components;

public partial class LicenceItem : UserControl
{
    public LicenceItem()
    {
        this.InitializeComponent();
    }
}
