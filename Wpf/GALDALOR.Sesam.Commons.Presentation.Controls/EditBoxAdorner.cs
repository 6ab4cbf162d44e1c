/*
 * Shows a single TextBox over the selected EditableTreeViewItem of an EditableTreeView while that
 * item is in editing mode, and writes the typed text back only when the edit is committed. The
 * adorner follows selection through the tree's Selected event and watches the selected item's
 * IsInEditingMode through a DependencyPropertyDescriptor. On entering editing mode it binds the
 * editor to the same path as the header's TextBlock (or to the item's Header), captures the mouse
 * and focuses the editor. Return, a click outside, focus loss and loss of capture commit through
 * UpdateBindingSource; Escape, or a scroll while the left button is down, cancels. A validation
 * error keeps editing on and opens a tooltip; handlers live only between Loaded and Unloaded.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
    /// <summary>
    /// Adorns the tree view itself, so every position it computes is relative to the tree view's
    /// top-left corner.
    /// </summary>
    internal sealed class EditBoxAdorner : Adorner
    {
        #region Static Fields

        /// <summary>
        /// Padding added to the measured width, e.g. an editor wanting 80 over a 100-wide target is
        /// given 110.
        /// </summary>
        private const double ExtraWidth = 10;

        #endregion // Static Fields

        #region Fields

        private readonly EditableTreeView treeView;
        private TextBox editor;
        private FrameworkElement placementTarget;
        /// <summary>
        /// Created lazily on the first selection and reused for every item, because it is keyed
        /// only by the property and owner type, not by instance.
        /// </summary>
        private DependencyPropertyDescriptor propertyDescriptor;
        /// <summary>
        /// The one item whose IsInEditingMode changes this adorner reacts to; it stays null until
        /// the first Selected event reaches the tree view.
        /// </summary>
        private EditableTreeViewItem selectedTreeViewItem;

        #endregion // Fields

        #region Static Constructors

        static EditBoxAdorner()
        {
            // Class handlers are registered with handledEventsToo true, so they still run when the
            // TextBox or another inner element has already handled the event. While the adorner
            // holds SubTree capture, a press outside its subtree is reported with the adorner as
            // original source, which is how a click outside is recognised.
            EventManager.RegisterClassHandler(typeof(EditBoxAdorner), Mouse.PreviewMouseDownEvent,
                                              new MouseButtonEventHandler(OnMouseButtonDown), true);
            EventManager.RegisterClassHandler(typeof(EditBoxAdorner), UIElement.PreviewLostKeyboardFocusEvent,
                                              new KeyboardFocusChangedEventHandler(OnTextBoxLostKeyboardFocus), true);
            EventManager.RegisterClassHandler(typeof(EditBoxAdorner), Mouse.LostMouseCaptureEvent,
                                              new MouseEventHandler(OnLostMouseCapture), true);
        }
        #endregion // Static Constructors

        #region Constructors
        /// <summary>
        /// The editor must exist before Loaded, since VisualChildrenCount reports it
        /// unconditionally.
        /// </summary>
        public EditBoxAdorner(EditableTreeView treeView)
            : base(treeView)
        {
            this.treeView = treeView;
            ConfigureEditor();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }
        #endregion // Constructors

        #region Protected Properties
        /// <summary>
        /// The editor is the only visual child and is always present; it is hidden by arranging it
        /// to an empty rectangle rather than removed.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Places the editor at the placement target's top-left, mapped into tree view coordinates,
        /// with the size MeasureOverride produced; e.g. a target at (40, 120) inside the tree gives
        /// the rectangle (40, 120, width, height). Outside editing mode the zero rectangle hides
        /// it.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (selectedTreeViewItem != null && selectedTreeViewItem.IsInEditingMode && placementTarget != null)
            {
                // TransformToAncestor needs placementTarget to be inside the tree view's visual
                // subtree.
                Point position = placementTarget.TransformToAncestor(treeView).Transform(new Point(0, 0));
                editor.Arrange(new Rect(position.X, position.Y, finalSize.Width, finalSize.Height));
            }
            else
            {
                editor.Arrange(new Rect(0, 0, 0, 0));
            }
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return editor;
        }

        /// <summary>
        /// Width is the larger of the editor's wish and the target's width plus ExtraWidth, height
        /// is the target's: editor 60 and target 150 wide, 22 high give 160 by 22. Outside editing
        /// mode the adorner asks for no space.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            if (selectedTreeViewItem != null && selectedTreeViewItem.IsInEditingMode && placementTarget != null)
            {
                // Returns a size that is a best guess of the desired size of the placement target and the editor.
                editor.Measure(constraint);
                return new Size(Math.Max(editor.DesiredSize.Width, placementTarget.ActualWidth) + ExtraWidth, placementTarget.ActualHeight);
            }
            return new Size(0, 0);
        }
        #endregion // Protected Methods

        #region Private Static Methods
        /// <summary>
        /// Commits only when capture has gone everywhere, in WPF and at the Win32 level, the
        /// capture lost was not the adorner's own, and the element that lost it is not the adorner
        /// or one of its ancestors.
        /// </summary>
        private static void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            EditBoxAdorner adorner = (EditBoxAdorner)sender;
            if (e.OriginalSource == adorner)
            {
                return;
            }

            if (Mouse.Captured != adorner &&
                !adorner.IsDescendantFrom(e.OriginalSource as DependencyObject) &&
                adorner.selectedTreeViewItem.IsInEditingMode &&
                Mouse.Captured == null &&
                UnsafeNativeMethods.GetCapture() == IntPtr.Zero)
            {
                // Handled becomes true only when the commit left a validation error.
                e.Handled = adorner.UpdateBindingSource(true);
            }
        }

        /// <summary>
        /// With the adorner as sender, commits only when the press landed outside the editor;
        /// clicks inside the TextBox have the TextBox as original source and pass through
        /// untouched. Otherwise it falls back to whichever EditBoxAdorner currently holds the
        /// mouse.
        /// </summary>
        private static void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            EditBoxAdorner adorner = sender as EditBoxAdorner;
            if (adorner != null)
            {
                if (Mouse.Captured == adorner && e.OriginalSource == adorner && adorner.selectedTreeViewItem != null &&
                    adorner.selectedTreeViewItem.IsInEditingMode)
                {
                    e.Handled = adorner.UpdateBindingSource(true);
                }
            }
            else
            {
                adorner = Mouse.Captured as EditBoxAdorner;
                if (adorner != null && adorner.selectedTreeViewItem != null && adorner.selectedTreeViewItem.IsInEditingMode)
                {
                    e.Handled = adorner.UpdateBindingSource(true);
                }
            }
        }

        /// <summary>
        /// Leaving the editor commits; when the commit fails, marking this preview event handled
        /// keeps focus from moving away.
        /// </summary>
        private static void OnTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            EditBoxAdorner adorner = sender as EditBoxAdorner;
            if (adorner != null && adorner.selectedTreeViewItem != null && adorner.selectedTreeViewItem.IsInEditingMode)
            {
                e.Handled = adorner.UpdateBindingSource(true);
            }
        }
        #endregion // Private Static Methods

        #region Private Methods
        /// <summary>
        /// The descriptor handler is removed before being added so that a second Loaded cannot
        /// subscribe the same item twice. Selected and ScrollChanged are heard even when already
        /// handled.
        /// </summary>
        private void AttachEvents()
        {
            treeView.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(OnTreeViewItemSelected), true);
            treeView.AddHandler(EditableTreeViewItem.SelectedItemLayoutUpdatedEvent, new RoutedEventHandler(OnSelectedItemLayoutUpdated));
            treeView.AddHandler(ScrollViewer.ScrollChangedEvent, new RoutedEventHandler(OnScrollViewerChanged), true);
            editor.KeyDown += OnTextBoxKeyDown;
            treeView.KeyDown += OnTreeViewKeyDown;
            editor.TextChanged += OnTextBoxTextChanged;
            editor.GotKeyboardFocus += OnTextBoxGotKeyboardFocus;
            if (selectedTreeViewItem != null && propertyDescriptor != null)
            {
                propertyDescriptor.RemoveValueChanged(selectedTreeViewItem, OnIsInEditingModeChanged);
                propertyDescriptor.AddValueChanged(selectedTreeViewItem, OnIsInEditingModeChanged);
            }
        }
        /// <summary>
        /// Copies the tree view's validation error template onto the editor so errors look the same
        /// as in the tree; the style keyed by EditTextBoxStyleKey is applied only if it resolves to
        /// a Style.
        /// </summary>
        private void ConfigureEditor()
        {
            editor = new TextBox();
            AddVisualChild(editor);
            editor.SetValue(Validation.ErrorTemplateProperty, treeView.GetValue(Validation.ErrorTemplateProperty));
            Style textBoxStyle = FindResource(EditableTreeView.EditTextBoxStyleKey) as Style;
            if (textBoxStyle != null)
            {
                editor.Style = textBoxStyle;
            }
        }

        /// <summary>
        /// RemoveHandler works with fresh delegate instances because delegates compare equal by
        /// target and method.
        /// </summary>
        private void DetachEvents()
        {
            treeView.RemoveHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(OnTreeViewItemSelected));
            treeView.RemoveHandler(EditableTreeViewItem.SelectedItemLayoutUpdatedEvent, new RoutedEventHandler(OnSelectedItemLayoutUpdated));
            treeView.RemoveHandler(ScrollViewer.ScrollChangedEvent, new RoutedEventHandler(OnScrollViewerChanged));
            editor.KeyDown -= OnTextBoxKeyDown;
            treeView.KeyDown -= OnTreeViewKeyDown;
            editor.TextChanged -= OnTextBoxTextChanged;
            editor.GotKeyboardFocus -= OnTextBoxGotKeyboardFocus;
            if (selectedTreeViewItem != null && propertyDescriptor != null)
            {
                propertyDescriptor.RemoveValueChanged(selectedTreeViewItem, OnIsInEditingModeChanged);
            }
        }

        /// <summary>
        /// Reuses one ToolTip stored in editor.ToolTip. StaysOpen keeps it visible until it is
        /// closed explicitly, by the next text change or by a later call with no error; the content
        /// changes only when a ValidationError is present.
        /// </summary>
        private void DisplayToolTipWhenError(BindingExpressionBase expression)
        {
            ToolTip tip = editor.ToolTip as ToolTip;
            if (expression.HasError)
            {
                if (tip == null)
                {
                    tip = new ToolTip();
                    editor.ToolTip = tip;
                }
                tip.StaysOpen = true;
                tip.Placement = PlacementMode.Right;
                tip.PlacementTarget = editor;
                if (expression.ValidationError != null)
                {
                    tip.Content = expression.ValidationError.ErrorContent;
                }
                tip.IsOpen = true;
            }
            else
            {
                if (tip != null)
                {
                    tip.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Drives both halves of an edit session; changes from items other than the selected one
        /// are ignored, yet layout is invalidated after every call.
        /// </summary>
        private void OnIsInEditingModeChanged(object sender, EventArgs e)
        {
            EditableTreeViewItem item = sender as EditableTreeViewItem;
            if (item == selectedTreeViewItem && item != null)
            {
                IsEnabled = item.IsInEditingMode;

                if (item.IsInEditingMode)
                {
                    // Falls back to the item itself when the template has no part with this name;
                    // the same holds for PART_Header below.
                    placementTarget = selectedTreeViewItem.Template.FindName("PART_PlacementTarget", selectedTreeViewItem) as FrameworkElement;
                    placementTarget = placementTarget ?? selectedTreeViewItem;
                    FrameworkElement header = selectedTreeViewItem.Template.FindName("PART_Header", selectedTreeViewItem) as FrameworkElement ?? selectedTreeViewItem;
                    TextBlock content = header.GetVisualChild<TextBlock>();
                    Binding binding = null;
                    if (content != null)
                    {
                        Binding contentBinding = BindingOperations.GetBinding(content, TextBlock.TextProperty);
                        if (contentBinding != null && contentBinding.Path != null)
                        {
                            // Copies only the path of the header TextBlock's binding and uses that
                            // TextBlock's DataContext as source, so the editor edits the same
                            // property, e.g. a header bound to Name makes the editor bind Name on
                            // that data item. The Explicit trigger means the source is written
                            // only in UpdateBindingSource.
                            binding = new Binding(contentBinding.Path.Path)
                            {
                                Mode = BindingMode.TwoWay,
                                UpdateSourceTrigger = UpdateSourceTrigger.Explicit,
                                ValidatesOnDataErrors = true,
                                ValidatesOnExceptions = true,
                                Source = content.DataContext
                            };
                        }
                    }
                    if (binding == null)
                    {
                        // Used when the header has no TextBlock or its binding has no path: the
                        // editor then edits the item's own Header.
                        binding = new Binding("Header")
                        {
                            Mode = BindingMode.TwoWay,
                            ValidatesOnDataErrors = true,
                            ValidatesOnExceptions = true,
                            UpdateSourceTrigger = UpdateSourceTrigger.Explicit,
                            Source = item
                        };
                    }
                    editor.SetBinding(TextBox.TextProperty, binding);

                    // SubTree capture routes presses outside the editor to the adorner so
                    // OnMouseButtonDown can commit them.
                    Mouse.Capture(this, CaptureMode.SubTree);
                    FocusHelper.Focus(editor);
                }
                else
                {
                    // A pending validation error is cleared before the binding is removed; the
                    // editor text never reaches the source here. Capture is released and focus
                    // returns to the item so keyboard navigation continues from it.
                    BindingExpression expression = BindingOperations.GetBindingExpression(editor, TextBox.TextProperty);
                    if (expression != null && expression.HasError)
                    {
                        Validation.ClearInvalid(expression);
                    }

                    BindingOperations.ClearBinding(editor, TextBox.TextProperty);
                    Mouse.Capture(null);
                    FocusHelper.Focus(selectedTreeViewItem);
                }
            }

            // Makes MeasureOverride and ArrangeOverride run again so the editor is shown over the
            // target or collapsed to nothing.
            InvalidateMeasure();
            InvalidateArrange();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            AttachEvents();
        }

        /// <summary>
        /// Scrolling while the left button is held cancels the edit and discards the typed text.
        /// </summary>
        private void OnScrollViewerChanged(object sender, RoutedEventArgs args)
        {
            if (selectedTreeViewItem != null && selectedTreeViewItem.IsInEditingMode && Mouse.PrimaryDevice.LeftButton == MouseButtonState.Pressed)
            {
                UpdateBindingSource(false);
            }
        }

        /// <summary>
        /// The selected item raises this event after each of its arranges; re-measuring keeps the
        /// editor over the item when the item moves or resizes.
        /// </summary>
        private void OnSelectedItemLayoutUpdated(object sender, RoutedEventArgs e)
        {
            if (e.Source as EditableTreeViewItem == selectedTreeViewItem)
            {
                InvalidateMeasure();
                InvalidateArrange();
            }
        }

        /// <summary>
        /// Selecting everything on focus means the first keystroke replaces the current text.
        /// </summary>
        private void OnTextBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            editor.SelectAll();
        }

        /// <summary>
        /// Return commits, Escape cancels; every other key, and these two when the event goes on,
        /// reaches the TextBox as usual because nothing marks it handled.
        /// </summary>
        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (selectedTreeViewItem.IsInEditingMode)
            {
                switch (e.Key)
                {
                    case Key.Return:
                        UpdateBindingSource(true);
                        return;
                    case Key.Escape:
                        UpdateBindingSource(false);
                        return;
                }
            }
        }

        /// <summary>
        /// Any edit closes an open error tooltip; the next failed commit reopens it.
        /// </summary>
        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            ToolTip tip = editor.ToolTip as ToolTip;
            if (tip != null && tip.IsOpen)
            {
                tip.IsOpen = false;
            }
        }

        /// <summary>
        /// Moves the IsInEditingMode subscription from the previously selected item to the newly
        /// selected one.
        /// </summary>
        private void OnTreeViewItemSelected(object sender, RoutedEventArgs e)
        {
            EditableTreeViewItem item = e.OriginalSource as EditableTreeViewItem;
            if (selectedTreeViewItem != null && propertyDescriptor != null)
            {
                propertyDescriptor.RemoveValueChanged(selectedTreeViewItem, OnIsInEditingModeChanged);
            }

            if (item != null)
            {
                selectedTreeViewItem = item;
                if (propertyDescriptor == null)
                {
                    // One descriptor serves every item, since it is per property and owner type.
                    propertyDescriptor = DependencyPropertyDescriptor.FromProperty(EditableTreeViewItem.IsInEditingModeProperty, typeof(EditableTreeViewItem));
                }

                propertyDescriptor.AddValueChanged(item, OnIsInEditingModeChanged);
            }
        }

        /// <summary>
        /// F2 only requests editing; coercion keeps IsInEditingMode false when the item isn't
        /// editable or isn't loaded yet.
        /// </summary>
        private void OnTreeViewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 && selectedTreeViewItem != null)
            {
                selectedTreeViewItem.IsInEditingMode = true;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DetachEvents();
        }

        /// <summary>
        /// Returns true only when a commit left a validation error; cancelling, success and a
        /// missing binding all return false. A cancel calls CancelEdit on an IEditableObject data
        /// item and ends editing, so OnIsInEditingModeChanged removes the binding before the text
        /// is written. A commit wraps UpdateSource in BeginEdit and EndEdit.
        /// </summary>
        private bool UpdateBindingSource(bool commitValue)
        {
            BindingExpression expression = BindingOperations.GetBindingExpression(editor, TextBox.TextProperty);
            if (expression != null)
            {
                IEditableObject item = expression.DataItem as IEditableObject;
                if (!commitValue)
                {
                    if (item != null)
                    {
                        item.CancelEdit();
                    }

                    selectedTreeViewItem.IsInEditingMode = false;
                    return false;
                }

                if (item != null)
                {
                    item.BeginEdit();
                }
                expression.UpdateSource();
                if (item != null)
                {
                    item.EndEdit();
                }
                if (!expression.HasError)
                {
                    selectedTreeViewItem.IsInEditingMode = false;
                }
                else
                {
                    // On error the session is restored: capture and focus come back to the editor,
                    // the tooltip shows the message and the item stays selected. IsInEditingMode
                    // is already true, so no change notification follows.
                    Mouse.Capture(this, CaptureMode.SubTree);
                    FocusHelper.Focus(editor);
                    DisplayToolTipWhenError(expression);
                    selectedTreeViewItem.IsSelected = true;
                    selectedTreeViewItem.IsInEditingMode = true;
                }
                return expression.HasError;
            }
            return false;
        }
        #endregion // Private Methods
    }
}
