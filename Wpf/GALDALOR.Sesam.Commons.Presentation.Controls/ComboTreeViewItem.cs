namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Represents the item of a <see cref="ComboTreeView"/>.
    /// </summary>
    public class ComboTreeViewItem : EditableTreeViewItem
    {
        #region Static Fields

        /// <summary>
        /// Represents the identifier for the <see cref="IsSelectable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSelectableProperty;

        /// <summary>
        /// Represents the identifier for the <see cref="IsSelectionActivated"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSelectionActivatedProperty;

        /// <summary>
        /// The key needed set a read-only property.
        /// </summary>
        public static readonly DependencyPropertyKey IsSelectionActivatedPropertyKey;

        #endregion

        #region Constructors and Destructors

        static ComboTreeViewItem()
        {
            IsSelectableProperty =
                DependencyProperty.Register("IsSelectable", typeof(bool), typeof(ComboTreeViewItem), new UIPropertyMetadata(true));

            IsSelectionActivatedPropertyKey =
                DependencyProperty.RegisterReadOnly(
                    "IsSelectionActivated",
                    typeof(bool),
                    typeof(ComboTreeViewItem),
                    new UIPropertyMetadata(false, OnIsSelectionActivcatedChanged));

            IsSelectionActivatedProperty = IsSelectionActivatedPropertyKey.DependencyProperty;

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboTreeViewItem), new FrameworkPropertyMetadata(typeof(ComboTreeViewItem)));

            // Items default to expanded, so every level of the list is visible and reachable by
            // SelectableItems navigation without user action.
            IsExpandedProperty.OverrideMetadata(typeof(ComboTreeViewItem), new FrameworkPropertyMetadata(BooleanBoxes.TrueBox));
            // IsSelected binds two-way by default and is coerced, so a non-selectable item can
            // never report being selected.
            IsSelectedProperty.OverrideMetadata(
                typeof(ComboTreeViewItem),
                new FrameworkPropertyMetadata(BooleanBoxes.FalseBox, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceIsSelected));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Indicates whether the item can be selected.
        /// </summary>
        public bool IsSelectable
        {
            get
            {
                return (bool)this.GetValue(IsSelectableProperty);
            }

            set
            {
                this.SetValue(IsSelectableProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the item is selected with the drop-down shown.
        /// </summary>
        public bool IsSelectionActivated
        {
            get
            {
                return (bool)this.GetValue(IsSelectionActivatedProperty);
            }

            internal set
            {
                this.SetValue(IsSelectionActivatedPropertyKey, value);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Owner that all hover and selection state is written to. Handlers dereference it without
        /// a check, so containers must be prepared by a ComboTreeViewInternal or a
        /// ComboTreeViewItem.
        /// </summary>
        internal ComboTreeView ComboTreeView { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the element that is used to display a child item.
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
        /// Called before the <see cref="E:System.Windows.UIElement.MouseEnter"/> event occurs.
        /// </summary>
        /// <param name="e">The event data for the <see cref="E:System.Windows.UIElement.MouseEnter"/> event. </param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // Enter and leave both re-evaluate the element directly under the mouse. On leave, the
            // element under the mouse can be a neighbour or parent item.
            OnMouseTransition();
        }

        /// <summary>
        /// Called before the <see cref="E:System.Windows.UIElement.MouseLeave"/> event occurs.
        /// </summary>
        /// <param name="e">The event data for the <see cref="E:System.Windows.UIElement.MouseLeave"/> event. </param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            OnMouseTransition();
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
                if (this.ComboTreeView != null)
                {
                    // A container is selected at creation if its data equals the owner's current
                    // SelectedItem.
                    comboTreeViewItem.IsSelected = item.Equals(this.ComboTreeView.SelectedItem);
                }
            }
        }

        private static object CoerceIsSelected(DependencyObject target, object value)
        {
            var comboTreeViewItem = (ComboTreeViewItem)target;
            // Selecting before load is refused and retried at Input priority after Loaded. The
            // handler is never removed.
            if ((bool)value && !comboTreeViewItem.IsLoaded)
            {
                // Defer selecting the item until it is loaded.
                comboTreeViewItem.RegisterToOpenOnLoad();
                return BooleanBoxes.FalseBox;
            }

            // Checked after the load deferral, so a non-selectable item is rejected even on the
            // deferred retry.
            if (!comboTreeViewItem.IsSelectable)
            {
                return BooleanBoxes.FalseBox;
            }

            return value;
        }

        private static ComboTreeViewItem GetTreeViewItem(IInputElement directlyOverElement)
        {
            for (var obj = directlyOverElement as DependencyObject; obj != null; obj = VisualTreeHelper.GetParent(obj))
            {
                var element = obj as ComboTreeViewItem;
                if (element != null)
                {
                    return element;
                }
            }

            return null;
        }

        /// <summary>
        /// Moves the highlight to the hovered item and clears both the old selection and the old
        /// highlight. Hovering therefore drops the committed container mark while the drop-down is
        /// open.
        /// </summary>
        private static void HighlightMouseOverElement(ComboTreeViewItem currentItem)
        {
            if (currentItem != null && currentItem.IsSelectable)
            {
                var comboTreeViewSelectedTreeViewItem = currentItem.ComboTreeView.SelectedTreeViewItem;
                if (comboTreeViewSelectedTreeViewItem != null)
                {
                    comboTreeViewSelectedTreeViewItem.IsSelectionActivated = false;
                    comboTreeViewSelectedTreeViewItem.IsSelected = false;
                }

                var comboTreeViewMouseOverTreeViewItem = currentItem.ComboTreeView.MouseOverTreeViewItem;
                if (comboTreeViewMouseOverTreeViewItem != null)
                {
                    comboTreeViewMouseOverTreeViewItem.IsSelected = false;
                    comboTreeViewMouseOverTreeViewItem.IsSelectionActivated = false;
                }

                currentItem.IsSelectionActivated = true;
                currentItem.IsSelected = false;

                currentItem.ComboTreeView.MouseOverTreeViewItem = currentItem;
            }
        }

        private static void OnIsSelectionActivcatedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var editableTreeViewItem = (ComboTreeViewItem)sender;

            // Keeps a single activated item: turning one on switches off the previous highlight
            // and records this one as current.
            if ((bool)e.NewValue && editableTreeViewItem.ComboTreeView != null)
            {
                if (editableTreeViewItem.ComboTreeView.MouseOverTreeViewItem != null)
                {
                    editableTreeViewItem.ComboTreeView.MouseOverTreeViewItem.IsSelectionActivated = false;
                }

                editableTreeViewItem.ComboTreeView.MouseOverTreeViewItem = editableTreeViewItem;
            }
        }

        private void OnMouseTransition()
        {
            var treeViewItem = GetTreeViewItem(Mouse.DirectlyOver);
            var mouseOverTreeViewItem = this.ComboTreeView.MouseOverTreeViewItem;

            // Skips re-highlighting the item that is already current, which avoids clearing and
            // setting the same state again on every enter and leave.
            if (treeViewItem != null && treeViewItem != mouseOverTreeViewItem)
            {
                HighlightMouseOverElement(treeViewItem);
            }
        }

        private void OpenOnLoad(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Input, 
                (Action)(() => this.CoerceValue(IsSelectedProperty)));
        }

        private void RegisterToOpenOnLoad()
        {
            this.Loaded += this.OpenOnLoad;
        }

        #endregion
    }
}
