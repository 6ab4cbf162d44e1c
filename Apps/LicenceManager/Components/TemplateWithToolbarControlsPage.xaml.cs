/*
 * Declares an empty Avalonia ContentControl subclass whose constructor does nothing, so it behaves
 * exactly like a plain ContentControl.
 */
using Avalonia.Controls;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Threading.Tasks;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Components
{
    public class TemplateWithToolbarControlsPage : ContentControl
    {
        public TemplateWithToolbarControlsPage()
        {

        }
    }
}
