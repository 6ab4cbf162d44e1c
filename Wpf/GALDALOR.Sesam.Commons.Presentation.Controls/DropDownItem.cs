/*
 * Container for one DropDownButton entry. Hovering over an item highlights it together with every
 * item before it and clears the highlight on every later one, like a rating bar. The item then
 * writes the 1-based position into its button's DropDownFooterContent, using DropDownFooterFormat.
 * All of this relies on the DropDownButton back reference, which
 * DropDownButton.PrepareContainerForItemOverride sets.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
    public class DropDownItem : ListBoxItem
    {
        static DropDownItem()
        {
            DropDownItem.IsHighlightedProperty = DependencyProperty.Register(
                    "IsHighlighted",
                    typeof(bool),
                    typeof(DropDownItem),
                    new FrameworkPropertyMetadata(BooleanBoxes.FalseBox));
            DropDownItem.DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownItem), new FrameworkPropertyMetadata(typeof(DropDownItem)));
        }

        /// <summary>
        /// Set only by OnMouseEnter here and read by the item's style to show the highlighted
        /// range.
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty;

        public bool IsHighlighted
        {
            get { return (bool)GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }

        /// <summary>
        /// Stays null for containers the button did not prepare, and then hovering does nothing.
        /// </summary>
        internal DropDownButton DropDownButton { get; set; }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            if (DropDownButton != null)
            {
                // A negative index means this container no longer belongs to the button's
                // generator, so nothing changes.
                int itemIndex = DropDownButton.ItemContainerGenerator.IndexFromContainer(this);
                if (itemIndex >= 0)
                {
                    for (int i = 0; i <= itemIndex; i++)
                    {
                        // Containers that are not yet generated come back as null and are skipped.
                        DropDownItem item = DropDownButton.ItemContainerGenerator.ContainerFromIndex(i) as DropDownItem;
                        if (item != null)
                        {
                            item.IsHighlighted = true;
                        }
                    }
                    for (int i = itemIndex + 1; i <= DropDownButton.Items.Count; i++)
                    {
                        DropDownItem item = DropDownButton.ItemContainerGenerator.ContainerFromIndex(i) as DropDownItem;
                        if (item != null)
                        {
                            item.IsHighlighted = false;
                        }
                    }
                    var dropDownFooterFormat = DropDownButton.DropDownFooterFormat;
                    // For example, hovering the item at index 2 with the default format "{0}" sets
                    // the footer to "3".
                    DropDownButton.DropDownFooterContent = string.Format(dropDownFooterFormat, (itemIndex+1));
                }
            }
        }
    }
}
