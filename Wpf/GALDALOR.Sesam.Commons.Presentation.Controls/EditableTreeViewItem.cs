/*
 * Extends TreeViewItem with an editing mode, a lock that keeps the item expanded, position flags
 * and two icon slots, and generates child containers of its own type. Editing starts after a slow
 * second click: a single click on an already selected item starts a DispatcherTimer whose tick
 * sets IsInEditingMode, and a double click, mouse leave, focus loss or context menu stops it
 * first. Coercion holds IsInEditingMode false while the item is not editable or not loaded,
 * retrying on Loaded, and holds IsExpanded true while the item is not collapsable. While selected
 * the item raises SelectedItemLayoutUpdated after each arrange, and containers keep
 * IsLastItemInAnyLevel current as items are prepared or removed.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
    public class EditableTreeViewItem : TreeViewItem
    {
        #region Static Fields
        /// <summary>
        /// A plain flag with no callback; this class never sets it.
        /// </summary>
        public static readonly DependencyProperty HasOneItemInFirstLevelProperty =
            DependencyProperty.Register(nameof(HasOneItemInFirstLevel), typeof(bool), typeof(EditableTreeViewItem), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Changing this re-coerces IsExpanded, so setting it to false expands the item at once.
        /// </summary>
        public static readonly DependencyProperty IsCollapsableProperty =
            DependencyProperty.Register(nameof(IsCollapsable), typeof(bool),
            typeof(EditableTreeViewItem), new FrameworkPropertyMetadata(BooleanBoxes.TrueBox, (s, e) => s.CoerceValue(IsExpandedProperty)));

        /// <summary>
        /// Changing this re-coerces IsInEditingMode, so turning editing off also ends an edit in
        /// progress.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register(nameof(IsEditable), typeof(bool), typeof(EditableTreeViewItem),
            new FrameworkPropertyMetadata(BooleanBoxes.TrueBox, (sender, e) => sender.CoerceValue(IsInEditingModeProperty)));

        /// <summary>
        /// Plain flag; this class never sets it.
        /// </summary>
        public static readonly DependencyProperty IsFirstItemInFirstLevelProperty =
            DependencyProperty.Register(nameof(IsFirstItemInFirstLevel), typeof(bool), typeof(EditableTreeViewItem), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// No change callback here; EditBoxAdorner observes changes through a
        /// DependencyPropertyDescriptor, and CoerceIsInEditingMode decides the effective value.
        /// </summary>
        public static readonly DependencyProperty IsInEditingModeProperty =
            DependencyProperty.Register(nameof(IsInEditingMode), typeof(bool), typeof(EditableTreeViewItem),
            new FrameworkPropertyMetadata(BooleanBoxes.FalseBox, FrameworkPropertyMetadataOptions.None, null, CoerceIsInEditingMode));

        /// <summary>
        /// Plain flag; this class never sets it.
        /// </summary>
        public static readonly DependencyProperty IsInFirstLevelProperty =
            DependencyProperty.Register(nameof(IsInFirstLevel), typeof(bool), typeof(EditableTreeViewItem), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Defaults to true and is corrected by the parent in PrepareContainerForItemOverride and
        /// OnItemsChanged.
        /// </summary>
        public static readonly DependencyProperty IsLastItemInAnyLevelProperty =
            DependencyProperty.Register(nameof(IsLastItemInAnyLevel), typeof(bool), typeof(EditableTreeViewItem), new FrameworkPropertyMetadata(true));

        // Using a DependencyProperty as the backing store for LeftIcon.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LeftIconProperty =
            DependencyProperty.Register(nameof(LeftIcon), typeof(object), typeof(EditableTreeViewItem), new FrameworkPropertyMetadata(null));

        // Using a DependencyProperty as the backing store for LeftIconTemplate.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LeftIconTemplateProperty =
            DependencyProperty.Register(nameof(LeftIconTemplate), typeof(DataTemplate), typeof(EditableTreeViewItem), new FrameworkPropertyMetadata(null));

        // Using a DependencyProperty as the backing store for RightIcon.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty RightIconProperty =
            DependencyProperty.Register(nameof(RightIcon), typeof(object), typeof(EditableTreeViewItem), new FrameworkPropertyMetadata(null));

        // Using a DependencyProperty as the backing store for RightIconTemplate.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty RightIconTemplateProperty =
            DependencyProperty.Register(nameof(RightIconTemplate), typeof(DataTemplate), typeof(EditableTreeViewItem), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Bubbles from the item to the tree view, where EditBoxAdorner listens to reposition its
        /// editor.
        /// </summary>
        internal static readonly RoutedEvent SelectedItemLayoutUpdatedEvent =
            EventManager.RegisterRoutedEvent("SelectedItemLayoutUpdated", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditableTreeViewItem));
        #endregion

        #region Constructors

        /// <summary>
        /// The IsExpanded override keeps the default false but adds CoerceIsExpanded, which ties
        /// expansion to IsCollapsable.
        /// </summary>
        static EditableTreeViewItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EditableTreeViewItem),
                new FrameworkPropertyMetadata(typeof(EditableTreeViewItem)));
            IsExpandedProperty.OverrideMetadata(typeof(EditableTreeViewItem),
                new FrameworkPropertyMetadata(BooleanBoxes.FalseBox, null, CoerceIsExpanded));
        }
        #endregion

        #region Properties
        public bool HasOneItemInFirstLevel
        {
            get
            {
                return (bool)GetValue(HasOneItemInFirstLevelProperty);
            }
            set
            {
                SetValue(HasOneItemInFirstLevelProperty, value);
            }
        }

        public bool IsCollapsable
        {
            get
            {
                return (bool)GetValue(IsCollapsableProperty);
            }
            set
            {
                SetValue(IsCollapsableProperty, value);
            }
        }

        public bool IsEditable
        {
            get
            {
                return (bool)GetValue(IsEditableProperty);
            }
            set
            {
                SetValue(IsEditableProperty, value);
            }
        }

        public bool IsFirstItemInFirstLevel
        {
            get
            {
                return (bool)GetValue(IsFirstItemInFirstLevelProperty);
            }
            set
            {
                SetValue(IsFirstItemInFirstLevelProperty, value);
            }
        }

        public bool IsInEditingMode
        {
            get
            {
                return (bool)GetValue(IsInEditingModeProperty);
            }
            set
            {
                SetValue(IsInEditingModeProperty, value);
            }
        }

        public bool IsInFirstLevel
        {
            get
            {
                return (bool)GetValue(IsInFirstLevelProperty);
            }
            set
            {
                SetValue(IsInFirstLevelProperty, value);
            }
        }

        public bool IsLastItemInAnyLevel
        {
            get
            {
                return (bool)GetValue(IsLastItemInAnyLevelProperty);
            }
            set
            {
                SetValue(IsLastItemInAnyLevelProperty, value);
            }
        }

        public object LeftIcon
        {
            get
            {
                return GetValue(LeftIconProperty);
            }
            set
            {
                SetValue(LeftIconProperty, value);
            }
        }

        public DataTemplate LeftIconTemplate
        {
            get
            {
                return (DataTemplate)GetValue(LeftIconTemplateProperty);
            }
            set
            {
                SetValue(LeftIconTemplateProperty, value);
            }
        }

        public object RightIcon
        {
            get
            {
                return GetValue(RightIconProperty);
            }
            set
            {
                SetValue(RightIconProperty, value);
            }
        }

        public DataTemplate RightIconTemplate
        {
            get
            {
                return (DataTemplate)GetValue(RightIconTemplateProperty);
            }
            set
            {
                SetValue(RightIconTemplateProperty, value);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Handlers are added with handledEventsToo true, so a pending edit is cancelled even when
        /// an inner element handled the event.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            AddHandler(ContextMenuOpeningEvent, new ContextMenuEventHandler(OnContextMenuOpening), true);
            AddHandler(LostKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnLostKeyboardFocus), true);
            AddHandler(LostFocusEvent, new RoutedEventHandler(OnLostFocus), true);
        }

        /// <summary>
        /// Raised after the base arrange, so listeners see the item's final layout.
        /// </summary>
        protected override Size ArrangeOverride(Size constraint)
        {
            Size size = base.ArrangeOverride(constraint);
            if (IsSelected)
            {
                RaiseEvent(new RoutedEventArgs(SelectedItemLayoutUpdatedEvent, this));
            }

            return size;
        }

        /// <summary>
        /// Children become EditableTreeViewItem, so edit and position features apply at every
        /// depth.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new EditableTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is EditableTreeViewItem;
        }

        /// <summary>
        /// After a removal the previous sibling becomes selected, and it becomes the last item when
        /// the removed one was last. Example: with five items, removing index 4 leaves a count of
        /// 4, equal to the old index, so item 3 is marked last. Removing index 0 selects nothing.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldStartingIndex > 0)
                {
                    EditableTreeViewItem prevTreeViewItem = ItemContainerGenerator.ContainerFromIndex(e.OldStartingIndex - 1) as EditableTreeViewItem;

                    if (prevTreeViewItem != null)
                    {
                        prevTreeViewItem.IsSelected = true;
                        if (e.OldStartingIndex == Items.Count)
                        {
                            prevTreeViewItem.IsLastItemInAnyLevel = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A double click must not also start editing.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            DisableTimer();
        }

        /// <summary>
        /// Hovering an already selected item arms editing for the next single click.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (!IsInEditingMode && IsSelected)
            {
                isReadyToEnterEditingMode = true;
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            DisableTimer();
        }

        /// <summary>
        /// Only a single left click on an armed item, not handled by a child, starts the countdown;
        /// any other single left click stops it.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            // Controls if the left mouse button is released and only one click is issued.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 1)
            {
                // if click is made on selected item and no other controls are clicked -> enable item to enter edit mode.
                if (!e.Handled && isReadyToEnterEditingMode)
                {
                    if (doubleClickTimer == null)
                    {
                        // Created once, with an interval of NativeMethods.GetDoubleClickTime
                        // milliseconds at Input priority.
                        doubleClickTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(NativeMethods.GetDoubleClickTime()), DispatcherPriority.Input, (s, a) =>
                        {
                            // The flag is checked again because DisableTimer may have cleared it
                            // after the timer started.
                            if (isReadyToEnterEditingMode)
                            {
                                IsInEditingMode = true;
                                doubleClickTimer.IsEnabled = false;
                                doubleClickTimer.Stop();
                            }
                        }, Dispatcher);
                    }
                    // Stopping before starting restarts the countdown, so every qualifying click
                    // gets a full fresh interval.
                    doubleClickTimer.IsEnabled = false;
                    doubleClickTimer.Stop();
                    doubleClickTimer.IsEnabled = true;
                    doubleClickTimer.Start();
                }

                else // disable entering edit mode
                {
                    if (doubleClickTimer != null)
                    {
                        doubleClickTimer.IsEnabled = false;
                        doubleClickTimer.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Runs before TreeViewItem's own selection handling, so IsSelected still reflects the
        /// state before this press: a first click only selects, and only a click on an already
        /// selected item arms editing.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            if (e.LeftButton == MouseButtonState.Pressed && !IsInEditingMode && IsSelected)
            {
                isReadyToEnterEditingMode = true;
            }
        }

        /// <summary>
        /// Example: with three items, the container at index 2 is marked last and the container at
        /// index 1 loses the flag; containers at other indexes are simply marked not last.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            // Updates the last item, clean old last items.
            int count = Items.Count;
            if (count > 0)
            {
                EditableTreeViewItem newContainer = element as EditableTreeViewItem;

                if (newContainer != null)
                {
                    int index = ItemContainerGenerator.IndexFromContainer(element);

                    newContainer.IsLastItemInAnyLevel = (index == count - 1);

                    if (newContainer.IsLastItemInAnyLevel && count > 1)
                    {
                        EditableTreeViewItem oldContainer = ItemContainerGenerator.ContainerFromIndex(count - 2) as EditableTreeViewItem;

                        if (oldContainer != null)
                        {
                            oldContainer.IsLastItemInAnyLevel = false;
                        }
                    }
                }
            }
        }
        #endregion

        #region Private Static Methods
        /// <summary>
        /// A non-collapsable item is always expanded, whatever value was requested.
        /// </summary>
        private static object CoerceIsExpanded(DependencyObject element, object value)
        {
            if (!((EditableTreeViewItem)element).IsCollapsable)
            {
                return BooleanBoxes.TrueBox;
            }
            return value;
        }

        /// <summary>
        /// A request made before Loaded is turned into false, and a Loaded handler coerces again;
        /// the base value true is still stored, so editing begins once the item is loaded.
        /// </summary>
        private static object CoerceIsInEditingMode(DependencyObject element, object value)
        {
            EditableTreeViewItem treeViewItem = (EditableTreeViewItem)element;
            if (!treeViewItem.IsEditable)
            {
                return BooleanBoxes.FalseBox;
            }

            bool isInEditingMode = (bool)value;
            if (isInEditingMode && !treeViewItem.IsLoaded)
            {
                treeViewItem.Loaded += (s, a) =>
                {
                    treeViewItem.CoerceValue(IsInEditingModeProperty);
                };
                return BooleanBoxes.FalseBox;
            }
            return isInEditingMode;
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Lazily created in OnMouseUp and reused for every later click.
        /// </summary>
        private DispatcherTimer doubleClickTimer;
        /// <summary>
        /// Armed by a mouse press or hover on an already selected item; cleared by DisableTimer.
        /// </summary>
        private bool isReadyToEnterEditingMode;

        /// <summary>
        /// Disarms and stops any pending countdown so a scheduled tick cannot enter editing mode.
        /// </summary>
        private void DisableTimer()
        {
            isReadyToEnterEditingMode = false;
            if (doubleClickTimer != null)
            {
                doubleClickTimer.IsEnabled = false;
                doubleClickTimer.Stop();
            }
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            DisableTimer();
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            DisableTimer();
        }

        /// <summary>
        /// Only reacts when focus is moving onto this item itself, e.g. back from one of its
        /// descendants.
        /// </summary>
        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus == this)
            {
                DisableTimer();
            }
        }
        #endregion
    }
}
