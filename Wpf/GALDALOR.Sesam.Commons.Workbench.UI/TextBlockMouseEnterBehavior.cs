/*
 * Shows a TextBlock's own text as its tooltip while the pointer is over it, hooking MouseEnter and
 * MouseLeave on attach and removing both on detach.
 */
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    internal class TextBlockMouseEnterBehavior : Behavior<TextBlock>
    {
        protected override void OnAttached()
        {
            var textBlock = AssociatedObject;
            textBlock.MouseEnter += OnMouseEnter;
            textBlock.MouseLeave += OnMouseLeave;            
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseEnter -= OnMouseEnter;
            AssociatedObject.MouseLeave -= OnMouseLeave;
            base.OnDetaching();
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Blank or whitespace text leaves the tooltip as it was, so an earlier tooltip stays
            // until non-blank text is hovered.
            if (sender is TextBlock textBlock && !string.IsNullOrWhiteSpace(textBlock.Text))
            {
                textBlock.ToolTip = textBlock.Text;
            }
        }
        /// <summary>
        /// Only the cursor is reset here; the tooltip set on enter is left in place.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Reset cursor if not hovering a link
            if (sender is TextBlock textBlock && textBlock.Cursor != null)
            {
                textBlock.Cursor = null;
            }
        }

    }
}
