using System.Windows;
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// Template selector for extender data templates.
    /// </summary>
    public class ConceptViewModelExtenderTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Selects the applicable template based on the
        /// data context.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Null is the result for every path that does not find a template.
            DataTemplate dataTemplate = null;
            // Items that are not extenders get no template.
            if (item is ConceptViewModelExtender extender)
            {
                System.Type extenderType = extender.GetType();
                // With no factory, null is returned and WPF shows the extender without a template.
                if (extender.Owner.BrowserViewFactory != null)
                {
                    // Templates are looked up by the extender's runtime type, so each subclass
                    // needs its own registration.
                    dataTemplate = extender.Owner.BrowserViewFactory.GetExtenderTemplate(extenderType);
                }
            }
            return dataTemplate;
        }
    }
}
