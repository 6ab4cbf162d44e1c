/*
 * Turns a TextBlock into a clickable link to an object. The behavior is built with an IObjectLink
 * and an event aggregator, hooks three mouse events on attach and unhooks them on detach. Hovering
 * over non-blank text shows a hand cursor and a tooltip. Pressing a mouse button resolves the
 * linked object and publishes it as a SelectedResultSetMessage.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

using Microsoft.Xaml.Behaviors;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Behavior to follow an internal link
    /// </summary>
    internal class TextBlockFollowLinkBehavior : Behavior<TextBlock>
    {
        private readonly IObjectLink link;

        private readonly IEventAggregator eventAggregator;

        public TextBlockFollowLinkBehavior(IObjectLink link, IEventAggregator eventAggregator)
        {
            this.link = link;
            this.eventAggregator = eventAggregator;
        }

        protected override void OnAttached()
        {
            var textBlock = AssociatedObject;
            textBlock.MouseDown += OnMouseDown;
            textBlock.MouseEnter += OnMouseEnter;
            textBlock.MouseLeave += OnMouseLeave;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            var textBlock = AssociatedObject;
            textBlock.MouseDown -= OnMouseDown;
            textBlock.MouseEnter -= OnMouseEnter;
            textBlock.MouseLeave -= OnMouseLeave;
            base.OnDetaching();
        }

        /// <summary>
        /// Any mouse button follows the link because the button is not checked. The cursor is
        /// cleared first, and nothing is published when the link has no GetObject delegate or that
        /// delegate returns null.
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (sender is TextBlock textBlock && !string.IsNullOrWhiteSpace(textBlock.Text))
            {
                textBlock.Cursor = null;
                var reference = link.GetObject?.Invoke();
                if (reference != null)
                {
                    eventAggregator.Publish(new SelectedResultSetMessage { Object = reference, Name = link.Text });
                }
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is TextBlock textBlock && !string.IsNullOrWhiteSpace(textBlock.Text))
            {
                textBlock.Cursor = Cursors.Hand;
                // The tooltip is "View " followed by the link text, so a link text of Plate 3
                // shows View Plate 3.
                textBlock.ToolTip = "View " + link.Text;
            }
        }

        /// <summary>
        /// Clears the hand cursor set on enter; the tooltip set on enter stays in place.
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
