/*
 * A template selector that ignores both the item and the container and always returns
 * DefaultTemplate, which may be null.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public class BrowserViewItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return DefaultTemplate;
        }
    }
}
