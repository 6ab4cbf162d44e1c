/*
 * An attached boolean property switches on preview mouse handlers that let a TreeListBox drag its
 * whole multi-selection as one. State for each control lives in a ConditionalWeakTable and records
 * where a press began, which item was under the pointer and which button was used. A plain left
 * press on an item already inside a multi-selection is swallowed so the selection survives. The
 * matching release then narrows the selection to that item if the pointer stayed within the system
 * drag distance. Moving past that distance while the recorded button is held collects the
 * draggable items and starts DoDragDrop in a custom "TreeListBox" format. The state is reset after
 * each matching release and after each drag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using PropertyTools;
using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Provides attached helpers for enabling multi-item drag and selection clear behavior on <see cref="TreeListBox"/>.
    /// </summary>
    public static class TreeListBoxMultiDragHelper
    {
        /// <summary>
        /// Setting true on a TreeListBox subscribes the handlers and setting false unsubscribes
        /// them. The value is ignored on any other element type.
        /// </summary>
        public static readonly DependencyProperty IsMultiDragSourceProperty =
            DependencyProperty.RegisterAttached(
                "IsMultiDragSource",
                typeof(bool),
                typeof(TreeListBoxMultiDragHelper),
                new UIPropertyMetadata(false, OnMultiDragSourceChanged));

        /// <summary>
        /// The dragged List&lt;IDragSource&gt; travels under this format name, so a drop target
        /// must ask for the same name.
        /// </summary>
        private static readonly DataFormat Format = DataFormats.GetDataFormat("TreeListBox");
        /// <summary>
        /// The table does not keep a TreeListBox alive. Every handler returns early when the
        /// control has no entry here.
        /// </summary>
        private static readonly ConditionalWeakTable<TreeListBox, DragState> DragStates = new();

        public static bool GetIsMultiDragSource(DependencyObject obj) =>
            (bool)obj.GetValue(IsMultiDragSourceProperty);

        public static void SetIsMultiDragSource(DependencyObject obj, bool value) =>
            obj.SetValue(IsMultiDragSourceProperty, value);

        private static void OnMultiDragSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not TreeListBox treeListBox)
                return;

            if ((bool)e.NewValue)
            {
                treeListBox.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                treeListBox.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
                treeListBox.PreviewMouseRightButtonDown += OnPreviewMouseRightButtonDown;
                treeListBox.PreviewMouseRightButtonUp += OnPreviewMouseRightButtonUp;
                treeListBox.PreviewMouseMove += OnPreviewMouseMove;
                // The entry must exist at this point because each handler does nothing when
                // TryGetValue finds no state.
                DragStates.GetOrCreateValue(treeListBox); // register/init state
            }
            else
            {
                treeListBox.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
                treeListBox.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
                treeListBox.PreviewMouseRightButtonDown -= OnPreviewMouseRightButtonDown;
                treeListBox.PreviewMouseRightButtonUp -= OnPreviewMouseRightButtonUp;
                treeListBox.PreviewMouseMove -= OnPreviewMouseMove;
                // Removing the entry also discards any press that was recorded but not finished.
                DragStates.Remove(treeListBox); // clean up
            }
        }

        #region Mouse Event Handlers

        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) =>
            HandlePreviewMouseButtonDown(sender, e, MouseButton.Left);

        private static void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) =>
            HandlePreviewMouseButtonDown(sender, e, MouseButton.Right);

        /// <summary>
        /// Shared by both buttons. A press outside any item container resets the state, so a later
        /// move cannot start a drag.
        /// </summary>
        private static void HandlePreviewMouseButtonDown(object sender, MouseButtonEventArgs e, MouseButton button)
        {
            if (sender is not TreeListBox treeListBox || !DragStates.TryGetValue(treeListBox, out var state))
                return;

            if (e.OriginalSource is not Visual originalSource)
            {
                state.Reset();
                return;
            }

            // Find the TreeListBoxItem that was clicked
            var clickedContainer = treeListBox.ContainerFromElement(originalSource) as TreeListBoxItem;
            // ContainerFromElement walks up from the element that was hit to its item container.
            // It gives null for a press on blank space.
            if (clickedContainer == null)
            {
                state.Reset();
                return;
            }

            state.StartPosition = e.GetPosition(treeListBox);
            // Stores the data item rather than the container because SelectedItems holds data
            // items.
            state.ClickedItem = clickedContainer.DataContext;
            // Ties the later release and move events to this button, so releasing the other button
            // leaves the press intact.
            state.ActiveButton = button;

            // Only defer deselection for the left button (multi-select). Right-click should never clear the selection.
            if (button != MouseButton.Left)
                return;

            // If user clicked on an item that's in current selection and there are multiple
            // selected items, defer the selection change until mouse up (to allow multi-drag).
            // But only defer if Shift is not pressed (Shift selection should work normally).
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0
                && treeListBox.SelectedItems.Contains(state.ClickedItem)
                && treeListBox.SelectedItems.Count > 1)
            {
                // Handling the preview event stops the list's own selection change. If A, B and C
                // are selected and B is pressed, all three stay selected and can be dragged
                // together.
                e.Handled = true; // Stop the selection from changing
            }
        }

        private static void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) =>
            HandlePreviewMouseButtonUp(sender, e, MouseButton.Left, processSelection: true);

        private static void OnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e) =>
            HandlePreviewMouseButtonUp(sender, e, MouseButton.Right, processSelection: false);

        private static void HandlePreviewMouseButtonUp(object sender, MouseButtonEventArgs e, MouseButton button, bool processSelection)
        {
            if (sender is not TreeListBox treeListBox || !DragStates.TryGetValue(treeListBox, out var state) || state.ActiveButton != button)
                return;

            // Complete deselection only for left-button multi-select (preserves multi-selection when not dragging).
            if (processSelection && (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == 0)
            {
                if (state.StartPosition is { } startPos && state.ClickedItem != null)
                {
                    var currentPosition = e.GetPosition(treeListBox);

                    // This completes the deselection that was held back. If A, B and C are
                    // selected and B is released within the drag distance, the selection becomes
                    // just B. A press with Ctrl or Shift held skips this branch.
                    if (!HasMovedBeyondThreshold(startPos, currentPosition)
                        && treeListBox.SelectedItems.Count > 1
                        && treeListBox.SelectedItems.Contains(state.ClickedItem))
                    {
                        treeListBox.SelectedItems.Clear();
                        treeListBox.SelectedItems.Add(state.ClickedItem);
                    }
                }
            }

            // Runs after every release of the recorded button, so a move made without a fresh
            // press never starts a drag.
            state.Reset();
        }

        private static void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (sender is not TreeListBox treeListBox || !DragStates.TryGetValue(treeListBox, out var state))
                return;

            // A drag needs a recorded press that still has its start position and no drag already
            // running.
            if (!state.ActiveButton.HasValue || state.StartPosition is not { } startPos || state.IsDragging)
                return;

            // If the recorded button is no longer held, no drag starts. The state still stays
            // until the next press or release.
            if (!IsActiveButtonPressed(state.ActiveButton.Value, e))
                return;

            var currentPosition = e.GetPosition(treeListBox);

            if (!HasMovedBeyondThreshold(startPos, currentPosition))
                return;

            // Collect dragged items
            var draggedItems = CollectDraggedItems(treeListBox, state);
            if (draggedItems.Count == 0)
            {
                state.Reset();
                return;
            }

            state.StartPosition = null; // Consume the start position so we don't re-trigger

            // DoDragDrop blocks until the drop ends, and the state is reset in its finally block.
            ExecuteDragAndDropOperation(draggedItems, treeListBox, state);
        }

        private static List<IDragSource> CollectDraggedItems(TreeListBox treeListBox, DragState dragState)
        {
            // If the clicked item isn't in the selection, only drag that item
            if (dragState.ClickedItem != null && !treeListBox.SelectedItems.Contains(dragState.ClickedItem))
            {
                // A clicked item that cannot be dragged gives an empty list, which makes the move
                // handler reset the state.
                if (dragState.ClickedItem is IDragSource singleDragSource && singleDragSource.IsDraggable)
                {
                    return new List<IDragSource> { singleDragSource };
                }
                return new List<IDragSource>();
            }

            // Otherwise collect all selected draggable items in UI order
            return CollectSelectedDragSources(treeListBox);
        }

        /// <summary>
        /// Walks Items rather than SelectedItems, so the dragged order follows the display order
        /// and not the order of selection. Items that are not IDragSource, or whose IsDraggable is
        /// false, are skipped.
        /// </summary>
        private static List<IDragSource> CollectSelectedDragSources(TreeListBox treeListBox)
        {
            var result = new List<IDragSource>();
            foreach (var item in treeListBox.Items)
            {
                if (treeListBox.SelectedItems.Contains(item) && item is IDragSource ds && ds.IsDraggable)
                {
                    result.Add(ds);
                }
            }
            return result;
        }

        private static void ExecuteDragAndDropOperation(List<IDragSource> draggedItems, TreeListBox treeListBox, DragState dragState)
        {
            if (draggedItems.Count == 0)
                return;

            dragState.IsDragging = true;

            try
            {
                var dataObject = new DataObject(Format.Name, draggedItems);
                // Holding Ctrl when the drag begins offers only Copy, and otherwise only Move is
                // offered.
                bool isCopy = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
                DragDrop.DoDragDrop(treeListBox, dataObject, isCopy ? DragDropEffects.Copy : DragDropEffects.Move);
            }
            catch (Exception ex)
            {
                // Failures are written to Trace and not rethrown.
                Trace.WriteLine($"Drag operation failed: {ex.Message}");
            }
            finally
            {
                // Clears IsDragging and the recorded press whether the drag succeeded or threw.
                dragState.Reset();
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Movement on either axis is enough. If both minimums were 4 px, a move of (3, 3) would
        /// not count but a move of (4, 0) would.
        /// </summary>
        private static bool HasMovedBeyondThreshold(Point startPosition, Point currentPosition) =>
            Math.Abs(currentPosition.X - startPosition.X) >= SystemParameters.MinimumHorizontalDragDistance ||
            Math.Abs(currentPosition.Y - startPosition.Y) >= SystemParameters.MinimumVerticalDragDistance;

        private static bool IsActiveButtonPressed(MouseButton activeButton, MouseEventArgs e) =>
            activeButton switch
            {
                MouseButton.Left => e.LeftButton == MouseButtonState.Pressed,
                MouseButton.Right => e.RightButton == MouseButtonState.Pressed,
                _ => false
            };

        /// <summary>
        /// Holds the tracking data for one TreeListBox. A single press feeds it, and so does any
        /// drag that press starts.
        /// </summary>
        private sealed class DragState
        {
            public Point? StartPosition { get; set; }
            public bool IsDragging { get; set; }
            public object? ClickedItem { get; set; }
            public MouseButton? ActiveButton { get; set; }

            /// <summary>
            /// Clears all four values, which ends tracking of the current press.
            /// </summary>
            public void Reset()
            {
                StartPosition = null;
                ClickedItem = null;
                ActiveButton = null;
                IsDragging = false;
            }
        }

        #endregion
    }
}
