using System.Windows;
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    /// <summary>
    /// <see cref="StyleSelector"/> implementation that selects menu containers for decendents of composite menu items.
    /// </summary>
    public class ContextMenuContainerStyleSelector : StyleSelector
    {
        /// <summary>
        /// Shared instance; the selector keeps no state, so one is enough.
        /// </summary>
        public static readonly StyleSelector Instance = new ContextMenuContainerStyleSelector();

        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.Style"/> based on custom logic. 
        /// </summary>
        /// <returns>
        /// Returns a <see cref="T:System.Windows.Style"/>, or null if no item is selected.
        /// </returns>
        /// <param name="item">The content.</param><param name="container">The element to which the style will be applied.</param>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Only MenuItem containers get the "contextMenuItemStyle" resource; TryFindResource
            // returns null if it is not found, leaving the default style.
            if (container is MenuItem)
            {
                return Application.Current.TryFindResource("contextMenuItemStyle") as Style;
            }

            return base.SelectStyle(item, container);
        }
    }
}
