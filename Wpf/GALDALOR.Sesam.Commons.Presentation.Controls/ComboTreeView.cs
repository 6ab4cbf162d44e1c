namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Represents a selection control with a drop-down list that can be shown or hiden by clicking the "ComboTreeView".
    /// </summary>
    public class ComboTreeView : System.Windows.Controls.ItemsControl
    {
        #region Static Fields

        /// <summary>
        /// Identifies the <see cref="IsDropDownOpen"/> property.
        /// </summary>
        /// <remarks>The default value of the IsDropDownOpenProperty is false.</remarks>
        public static readonly DependencyProperty IsDropDownOpenProperty;

        /// <summary>
        /// Identifies the <see cref="MaxDropDownHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxDropDownHeightProperty;

        /// <summary>
        /// Identifies the <see cref="SelectableItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectableItemsProperty;

        /// <summary>
        /// Identifies the <see cref="SelectedItem"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty;

        #endregion

        #region Fields

        /// <summary>
        /// Template part that takes keyboard focus when the control itself is focused.
        /// </summary>
        private ContentControl selectedContentSite;

        /// <summary>
        /// Template part that hosts the drop-down tree. Several handlers use it without a null
        /// check, so the template must supply it.
        /// </summary>
        private ComboTreeViewInternal treeViewSite;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Type initializer.
        /// </summary>
        /// <remarks>Override metadata and Register handler to all events.</remarks>
        static ComboTreeView()
        {
            // Override some dependency properties.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboTreeView), new FrameworkPropertyMetadata(typeof(ComboTreeView)));

            // Register dependency properties.
            MaxDropDownHeightProperty = DependencyProperty.Register(
                "MaxDropDownHeight",
                typeof(double),
                typeof(ComboTreeView),
                new FrameworkPropertyMetadata(SystemParameters.PrimaryScreenHeight / 3.0));
            // Binds two-way by default so that a bound view model sees the drop-down close when it
            // closes from inside the control.
            IsDropDownOpenProperty = DependencyProperty.Register(
                "IsDropDownOpen",
                typeof(bool),
                typeof(ComboTreeView),
                new FrameworkPropertyMetadata(BooleanBoxes.FalseBox, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsDropDownOpenChanged, CoerceIsDropDownOpen));
            // A non-null value set before Loaded is coerced to null and coerced again after load,
            // because the containers to select do not exist yet.
            SelectedItemProperty = DependencyProperty.Register(
                "SelectedItem",
                typeof(object),
                typeof(ComboTreeView),
                new FrameworkPropertyMetadata(null, OnSelectedItemChanged, CoerceSelectedItem));
            SelectableItemsProperty = DependencyProperty.Register(
                "SelectableItems",
                typeof(IList),
                typeof(ComboTreeView),
                new FrameworkPropertyMetadata(null));

            // Register static handler.
            EventManager.RegisterClassHandler(typeof(ComboTreeView), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseButtonDown), true);
            // Registered with handledEventsToo so that the drop-down can close or take capture
            // back even when a child has already handled the event.
            EventManager.RegisterClassHandler(typeof(ComboTreeView), Mouse.LostMouseCaptureEvent, new MouseEventHandler(OnLostMouseCapture), true);
            EventManager.RegisterClassHandler(typeof(ComboTreeView), GotFocusEvent, new RoutedEventHandler(OnGotFocus));
            // Selection in the nested tree items bubbles up here and is mirrored into
            // SelectedItem. Unselection only clears the container reference and keeps
            // SelectedItem.
            EventManager.RegisterClassHandler(typeof(ComboTreeView), TreeViewItem.SelectedEvent, new RoutedEventHandler(OnTreeViewItemSelected), true);
            EventManager.RegisterClassHandler(typeof(ComboTreeView), TreeViewItem.UnselectedEvent, new RoutedEventHandler(OnTreeViewItemUnselected), true);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value that indicates whether the drop-down portion of the <see cref="ComboTreeView"/> is currently visible.
        /// </summary>
        /// <returns><see langword="true"/> if the drop-down portion of the <see cref="ComboTreeView"/> is currently visible; otherwise <see langword="false"/>.</returns>
        [Browsable(false)]
        [Bindable(true)]
        [Category("Appearance")]
        public bool IsDropDownOpen
        {
            get
            {
                return (bool)this.GetValue(IsDropDownOpenProperty);
            }

            set
            {
                this.SetValue(IsDropDownOpenProperty, value);
            }
        }

        /// <summary>
        /// Gets the dependency property which identifies the max drop down height of the drop-down portion of the <see cref="ComboTreeView"/>.
        /// </summary>
        [Bindable(true)]
        [Category("Layout")]
        [TypeConverter(typeof(LengthConverter))]
        public double MaxDropDownHeight
        {
            get
            {
                return (double)this.GetValue(MaxDropDownHeightProperty);
            }

            set
            {
                this.SetValue(MaxDropDownHeightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="ComboTreeView"/> items.
        /// </summary>
        /// <returns>A collection that represents the <see cref="ComboTreeView"/> items.</returns>
        public IList SelectableItems
        {
            get
            {
                return (IList)this.GetValue(SelectableItemsProperty);
            }

            set
            {
                this.SetValue(SelectableItemsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected item in the <see cref="ComboTreeView"/>.
        /// </summary>
        /// <returns>The selected item.</returns>
        public object SelectedItem
        {
            get
            {
                return this.GetValue(SelectedItemProperty);
            }

            set
            {
                this.SetValue(SelectedItemProperty, value);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Item that is highlighted and would be chosen by Enter. It is kept apart from the
        /// selected item so that arrow keys and hover can move without committing.
        /// </summary>
        internal ComboTreeViewItem MouseOverTreeViewItem { get; set; }

        internal ComboTreeViewItem SelectedTreeViewItem { get; set; }

        private bool HasCapture
        {
            get
            {
                return Equals(Mouse.Captured, this);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both parts are optional at this point, and a missing part simply leaves the field
            // null.
            this.selectedContentSite = this.GetTemplateChild("PART_SelectedContentSite") as ContentControl;
            this.treeViewSite = this.GetTemplateChild("PART_TreeViewSite") as ComboTreeViewInternal;

            if (this.treeViewSite != null)
            {
                // Gives the internal tree a back reference, which it passes on to every generated
                // ComboTreeViewItem.
                this.treeViewSite.ComboTreeView = this;
            }
        }

        /// <summary>
        /// Invoked when the keyboard focus moves into or out of this element.
        /// Closes the drop-down when the keyboard focus has left it.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);

            // Closes only when focus has left the tree and this control, so moving focus into
            // the tree keeps the list open.
            if (this.IsDropDownOpen && !this.treeViewSite.IsKeyboardFocusWithin && !this.IsKeyboardFocusWithin)
            {
                this.CloseDropDown();
            }
        }

        /// <summary>
        /// This is the method that responds to the KeyDown event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            var markHandled = false;
            switch (e.Key)
            {
                case Key.Enter:
                    this.CommitSelection();
                    markHandled = true;
                    break;
                case Key.Escape:
                    this.CloseDropDown();
                    markHandled = true;
                    break;
                case Key.Down:
                    this.SelectNext();
                    markHandled = true;
                    break;
                case Key.Up:
                    this.SelectPrevious();
                    markHandled = true;
                    break;
                case Key.F4:
                    this.ToggleDropDown();
                    markHandled = true;
                    break;
            }

            // Any other key is marked unhandled here, even if the base class handled it.
            e.Handled = markHandled;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opening before load is refused and retried once Loaded fires, because capture and
        /// focusing the tree need a live visual tree.
        /// </summary>
        private static object CoerceIsDropDownOpen(DependencyObject d, object value)
        {
            if ((bool)value)
            {
                var editableTreeViewComboBox = (ComboTreeView)d;
                if (!editableTreeViewComboBox.IsLoaded)
                {
                    // Defer opening the drop-down until it is loaded.
                    editableTreeViewComboBox.RegisterToOpenOnLoad();
                    return BooleanBoxes.FalseBox;
                }
            }

            return value;
        }

        private static object CoerceSelectedItem(DependencyObject d, object value)
        {
            if (value != null)
            {
                var editableTreeViewComboBox = (ComboTreeView)d;
                if (!editableTreeViewComboBox.IsLoaded)
                {
                    // Defer selecting the item until it is loaded.
                    editableTreeViewComboBox.Loaded += (sender, e) =>
                    {
                         // Runs at Input priority after Loaded so that item containers have been
                         // generated before the value is coerced again. Each early set adds
                         // another Loaded handler, and none of them is ever removed.
                         editableTreeViewComboBox.Dispatcher.BeginInvoke(
                                    System.Windows.Threading.DispatcherPriority.Input,
                                    (Action)(() => editableTreeViewComboBox.CoerceValue(SelectedItemProperty)));
                    };

                    return null;
                }
            }

            return value;
        }

        /// <summary>
        /// Walks up templated parents from the clicked element until one is templated by a
        /// ComboTreeViewItem. Returns null for clicks outside any item.
        /// </summary>
        private static ComboTreeViewItem GetTreeViewItem(FrameworkElement originalSource)
        {
            FrameworkElement currentElement;
            for (currentElement = originalSource; currentElement != null; currentElement = currentElement.TemplatedParent as FrameworkElement)
            {
                var item = currentElement.TemplatedParent;

                if (item is ComboTreeViewItem)
                {
                    return (ComboTreeViewItem)item;
                }
            }

            return null;
        }

        /// <summary>
        /// Handles the GotFocus event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Event data.</param>
        /// <remarks>
        /// This method moves keyboard focus to the selected content site.
        /// </remarks>
        private static void OnGotFocus(object sender, RoutedEventArgs e)
        {
            var editableTreeViewComboBox = (ComboTreeView)sender;

            if (!e.Handled && editableTreeViewComboBox.selectedContentSite != null)
            {
                // Focus that lands on the control itself is forwarded to the content site and
                // consumed. Focus that is already on the content site is re-applied but left
                // unhandled.
                if (Equals(e.OriginalSource, editableTreeViewComboBox))
                {
                    editableTreeViewComboBox.selectedContentSite.Focus();
                    e.Handled = true;
                }
                else if (Equals(e.OriginalSource, editableTreeViewComboBox.selectedContentSite))
                {
                    editableTreeViewComboBox.selectedContentSite.Focus();
                }
            }
        }

        /// <summary>
        /// <c>IsDropDownOpenProperty</c> property changed handler.
        /// </summary>
        /// <param name="d"><c>ComboTreeView</c> that changed its marked flag.</param>
        /// <param name="e">Event data.</param>
        private static void OnIsDropDownOpenChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var editableTreeViewComboBox = (ComboTreeView)d;

            if ((bool)e.NewValue)
            {
                // SubTree capture routes mouse input to this control and its descendants, so a
                // click outside arrives here and can close the drop-down.
                Mouse.Capture(editableTreeViewComboBox, CaptureMode.SubTree);
                editableTreeViewComboBox.treeViewSite.Focus();
            }
            else if (editableTreeViewComboBox.HasCapture)
            {
                Mouse.Capture(null);
            }
        }

        private static void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            var editableTreeViewComboBox = (ComboTreeView)sender;

            // Handles only capture loss where this control no longer holds capture.
            if (!Equals(Mouse.Captured, editableTreeViewComboBox))
            {
                // Capture went to an element outside this control, so the drop-down is dismissed.
                if (!editableTreeViewComboBox.IsDescendantFrom(e.OriginalSource as DependencyObject))
                {
                    editableTreeViewComboBox.CloseDropDown();
                }
                else if (editableTreeViewComboBox.IsDropDownOpen && Mouse.Captured == null && UnsafeNativeMethods.GetCapture() == IntPtr.Zero)
                {
                    Mouse.Capture(editableTreeViewComboBox, CaptureMode.SubTree);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Handle the mouse button pressed event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            var editableTreeViewComboBox = (ComboTreeView)sender;

            var previousSelectTreeViewItem = GetTreeViewItem(e.OriginalSource as FrameworkElement);
            // A click on a selectable item commits it. Old selection and hover marks are cleared
            // first, so at most one item stays selected.
            if (previousSelectTreeViewItem != null && previousSelectTreeViewItem.IsSelectable)
            {
                if (editableTreeViewComboBox.SelectedTreeViewItem != null)
                {
                    editableTreeViewComboBox.SelectedTreeViewItem.IsSelectionActivated = false;
                    editableTreeViewComboBox.SelectedTreeViewItem.IsSelected = false;
                }

                if (editableTreeViewComboBox.MouseOverTreeViewItem != null)
                {
                    editableTreeViewComboBox.MouseOverTreeViewItem.IsSelectionActivated = false;
                    editableTreeViewComboBox.MouseOverTreeViewItem.IsSelected = false;
                }

                previousSelectTreeViewItem.IsSelected = true;
                previousSelectTreeViewItem.IsSelectionActivated = false;

                editableTreeViewComboBox.CloseDropDown();
            }

            if (!editableTreeViewComboBox.IsKeyboardFocusWithin)
            {
                editableTreeViewComboBox.Focus();
            }

            // Every mouse-down is consumed, including clicks on non-selectable items.
            e.Handled = true;

            // While captured, a click whose original source is the control itself, such as one
            // outside the list, closes the drop-down.
            if (Equals(Mouse.Captured, editableTreeViewComboBox) && Equals(e.OriginalSource, editableTreeViewComboBox))
            {
                editableTreeViewComboBox.CloseDropDown();
            }
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editableTreeViewComboBox = (ComboTreeView)d;
            var value = e.NewValue;

            // Clears the visual mark on the old container when SelectedItem is changed from
            // outside, then selects the container that holds the new value, if one exists.
            if (editableTreeViewComboBox.SelectedTreeViewItem != null && editableTreeViewComboBox.SelectedTreeViewItem.DataContext != value)
            {
                editableTreeViewComboBox.SelectedTreeViewItem.IsSelectionActivated = false;
                editableTreeViewComboBox.SelectedTreeViewItem.IsSelected = false;
            }

            if (value != null && (editableTreeViewComboBox.SelectedTreeViewItem == null || editableTreeViewComboBox.SelectedTreeViewItem.DataContext != value))
            {
                var container = SetSelectedContainer(editableTreeViewComboBox.treeViewSite, value);
                if (container != null)
                {
                    container.IsSelected = true;
                    container.IsSelectionActivated = false;
                }
            }
        }

        private static void OnTreeViewItemSelected(object sender, RoutedEventArgs args)
        {
            var editableTreeViewComboBox = (ComboTreeView)sender;
            editableTreeViewComboBox.SelectedTreeViewItem = args.OriginalSource as ComboTreeViewItem;
            editableTreeViewComboBox.MouseOverTreeViewItem = editableTreeViewComboBox.SelectedTreeViewItem;
            if (editableTreeViewComboBox.SelectedTreeViewItem != null)
            {
                editableTreeViewComboBox.SelectedTreeViewItem.BringIntoView();
                // SelectedItem takes the item's DataContext, not the container.
                editableTreeViewComboBox.SelectedItem = editableTreeViewComboBox.SelectedTreeViewItem.DataContext;
            }
        }

        private static void OnTreeViewItemUnselected(object sender, RoutedEventArgs args)
        {
            var editableTreeViewComboBox = (ComboTreeView)sender;
            editableTreeViewComboBox.SelectedTreeViewItem = null;
        }

        /// <summary>
        /// Find container recursively by value.
        /// </summary>
        /// <param name="itemsControl"><see cref="EditableTreeView"/>/<see cref="ComboTreeViewItem"/> to look through.</param>
        /// <param name="newValue">Value to look for.</param>
        /// <returns>Container holding the value.</returns>
        private static ComboTreeViewItem SetSelectedContainer(System.Windows.Controls.ItemsControl itemsControl, object newValue)
        {
            ComboTreeViewItem result = null;

            foreach (var item in itemsControl.Items)
            {
                var containerControl = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as ComboTreeViewItem;

                if (containerControl != null)
                {
                    // A matching item that is not selectable is not taken, but its children are
                    // still searched.
                    if (containerControl.IsSelectable && item.Equals(newValue))
                    {
                        containerControl.IsSelectionActivated = true;
                        containerControl.IsSelected = false;
                        result = containerControl;
                        break;
                    }

                    result = SetSelectedContainer(containerControl, newValue);
                }

                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Closes the drop down.
        /// </summary>
        private void CloseDropDown()
        {
            // SetCurrentValue keeps a binding and updates it; if the value is still true, simply set it false
            if (this.IsDropDownOpen)
            {
                this.SetCurrentValue(IsDropDownOpenProperty, BooleanBoxes.FalseBox);
                if (this.IsDropDownOpen)
                {
                    this.IsDropDownOpen = false;
                }
            }
        }

        /// <summary>
        /// Enter commits the highlighted item. With no highlight it does nothing and the drop-down
        /// stays open.
        /// </summary>
        private void CommitSelection()
        {
            if (this.MouseOverTreeViewItem != null)
            {
                this.MouseOverTreeViewItem.IsSelected = true;
                this.MouseOverTreeViewItem.IsSelectionActivated = false;
                this.CloseDropDown();
            }
        }

        /// <summary>
        /// This handler is never removed, so every later Loaded event re-coerces IsDropDownOpen.
        /// </summary>
        private void OpenOnLoad(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Input,
                (Action)(() => this.CoerceValue(IsDropDownOpenProperty)));
        }

        private void RegisterToOpenOnLoad()
        {
            this.Loaded += this.OpenOnLoad;
        }

        /// <summary>
        /// Select the next item.
        /// </summary>
        private void SelectNext()
        {
            var items = this.SelectableItems;

            if (items != null && items.Count > 0)
            {
                var currentTreeViewItem = this.SelectedTreeViewItem ?? this.MouseOverTreeViewItem;

                if (currentTreeViewItem == null)
                {
                    SetSelectedContainer(this.treeViewSite, items[0]);
                    return;
                }

                // A current item missing from the list gives -1, so Down moves to index 0. At the
                // last index nothing happens.
                var currentItemIndex = items.IndexOf(currentTreeViewItem.DataContext);
                if (currentItemIndex < items.Count - 1)
                {
                    var value = items[currentItemIndex + 1];
                    if (value != null)
                    {
                        SetSelectedContainer(this.treeViewSite, value);
                        currentTreeViewItem.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Select the previous item.
        /// </summary>
        private void SelectPrevious()
        {
            var items = this.SelectableItems;

            if (items != null && items.Count > 0)
            {
                var currentTreeViewItem = this.SelectedTreeViewItem ?? this.MouseOverTreeViewItem;

                if (currentTreeViewItem == null)
                {
                    return;
                }

                var currentItemIndex = items.IndexOf(currentTreeViewItem.DataContext);
                // Up does nothing at index 0, for an item not in the list, or when no item is
                // current.
                if (currentItemIndex > 0)
                {
                    var value = items[currentItemIndex - 1];
                    if (value != null)
                    {
                        SetSelectedContainer(this.treeViewSite, value);
                        currentTreeViewItem.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Toggle the drop-down.
        /// </summary>
        private void ToggleDropDown()
        {
            if (this.IsDropDownOpen)
            {
                this.CloseDropDown();
            }
            else
            {
                this.IsDropDownOpen = true;
            }
        }

        #endregion
    }
}
