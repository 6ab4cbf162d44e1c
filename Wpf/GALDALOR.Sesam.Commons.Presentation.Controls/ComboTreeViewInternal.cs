namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
    using System.Windows;

    /// <summary>
    /// Tree used inside the ComboTreeView template. It generates ComboTreeViewItem containers and
    /// wires them to the owning control.
    /// </summary>
    internal class ComboTreeViewInternal : EditableTreeView
    {
        #region Public Properties

        internal ComboTreeView ComboTreeView { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the element that is used to display an item.
        /// </summary>
        /// <returns>
        /// A new <see cref="ComboTreeViewItem"/>.
        /// </returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ComboTreeViewItem();
        }

        /// <summary>
        /// Determines whether the specified item is its own container.
        /// </summary>
        /// <param name="item">The item to query container status for.</param>
        /// <returns>
        /// true if the item is its own container; otherwise, false.
        /// </returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ComboTreeViewItem;
        }

        /// <summary>
        /// Prepares the specified element to display the specified item.
        /// </summary>
        /// <param name="element">The item container object to prepare.</param>
        /// <param name="item">The object to use as content of the item container.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            var comboTreeViewItem = element as ComboTreeViewItem;
            if (comboTreeViewItem != null)
            {
                comboTreeViewItem.ComboTreeView = this.ComboTreeView;
                // Marks the container selected when it is created if its item equals the owning
                // control's SelectedItem. Item must not be null here.
                comboTreeViewItem.IsSelected = this.ComboTreeView != null && item.Equals(this.ComboTreeView.SelectedItem);
            }
        }

        #endregion
    }
}
