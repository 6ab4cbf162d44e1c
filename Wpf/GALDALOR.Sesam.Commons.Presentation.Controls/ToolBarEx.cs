/*
 * Hides the toolbar's overflow button whenever the toolbar is disabled. On load, it looks up the
 * template part named OverflowButton and binds its Visibility to the toolbar's IsEnabled through
 * BooleanToVisibilityConverter, so false gives Collapsed.
 */
#region usings

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

#endregion

namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
    public class ToolBarEx : ToolBar
    {

        public ToolBarEx()
        {
            Loaded += ToolBarExLoaded;
        }

        private void ToolBarExLoaded(object sender, RoutedEventArgs e)
        {
            // If the template has no such part, or the part is not a FrameworkElement, nothing is
            // bound.
            if (Template.FindName("OverflowButton", this) is FrameworkElement toolBarOverflowButton)
            {
                toolBarOverflowButton.SetBinding(VisibilityProperty, new Binding(IsEnabledProperty.Name)
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent),
                    Mode = BindingMode.OneWay,
                    Converter = new BooleanToVisibilityConverter()
                });
            }
        }
    }
}
