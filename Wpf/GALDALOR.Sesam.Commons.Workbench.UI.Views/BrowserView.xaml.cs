/*
 * Code-behind for the concept browser tree that turns low-level tree input into calls on the
 * BrowserViewModel in the data context. The tree control's keyboard, double-click, file-drop and
 * context-menu events go to handlers that cast the sender and the data context and act on the
 * selected ConceptViewModel. While a concept is being renamed, the Delete, Enter, Shift+F10 and
 * Ctrl+arrow shortcuts are left alone so the rename text box can use them. Ctrl+Left and
 * Ctrl+Right change the view model's indentation.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Input;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    using System.Windows;
    using PropertyTools.Wpf;

    /// <summary>
    /// Interaction logic for BrowserView.xaml
    /// </summary>
    public partial class BrowserView : UserControl
    {
        public BrowserView()
        {
            InitializeComponent();

            // Preview events are used for keys and double-clicks, so these handlers see them
            // before the tree control acts on them.
            TreeControl1.PreviewKeyDown += TreeListBoxPreviewKeyDown;
            TreeControl1.PreviewMouseDoubleClick += TreeListBoxMouseDoubleClick;
            TreeControl1.Drop += TreeListBoxDrop;
            TreeControl1.ContextMenuOpening += TreeListBoxContextMenuOpening;
            // The view model's cut, copy, paste, delete, selection and visibility commands, for the
            // ribbon and the context menu.
            DataContextChanged += (_, e) => { if (e.NewValue is BrowserViewModel vm) CommandBindings.AddRange(vm.CommandBindings); };
        }

        [SuppressMessage("Design", "RCS1163:Unused parameter.", Justification = "<Pending>")]
        private void TreeListBoxDrop(object sender, DragEventArgs e)
        {
            // Only drops that carry a file list are handled; any other data format is ignored.
            if (e.Data is DataObject dataObject && dataObject.ContainsFileDropList())
            {
                var treeListBox = (TreeListBox)sender;
                // The target is the tree's selected item, not the item under the pointer. It is
                // null when the selection is not a concept view model.
                var concept = treeListBox.SelectedItem as ConceptViewModel;

                var vm = (BrowserViewModel)treeListBox.DataContext;
                foreach (var file in dataObject.GetFileDropList())
                {
                    // Each dropped path is passed on separately with the same target concept.
                    vm.HandleDroppedFile(concept, file);
                }
            }
        }

        private void TreeListBoxMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var treeListBox = (TreeListBox)sender;
            // HandleDoubleClick is consulted only when a concept is selected.
            if (treeListBox.SelectedItem is ConceptViewModel cvm &&
                ((BrowserViewModel)treeListBox.DataContext).HandleDoubleClick(cvm))
            {
                e.Handled = true;
            }

            // The event is marked handled in every case, so the double-click does not route any
            // further.
            e.Handled = true;
        }

        private void TreeListBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A null data context leaves vm null, which takes the early exit below.
            var vm = (BrowserViewModel)this.DataContext;
            if (!(((TreeListBox)sender).SelectedItem is ConceptViewModel cvm)
                || vm == null)
            {
                // Without a selected concept, Left and Right are swallowed so the tree does
                // nothing with them.
                if (e.Key == Key.Right || e.Key == Key.Left)
                {
                    e.Handled = true;
                }
                return;
            }

            bool shiftPressed = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            bool controlPressed = (Keyboard.Modifiers & ModifierKeys.Control) != 0;

            var key = e.Key;
            // F10 and Alt combinations arrive as Key.System with the real key in SystemKey, so
            // without this step Shift+F10 would never reach its case.
            if (e.Key == Key.System)
            {
                key = e.SystemKey;
            }

            switch (key)
            {
                case Key.F2:
                    cvm.IsInRenameMode = true; // Enters the rename mode
                    cvm.IsExpanded = true; // To be able to see the caret text box
                    e.Handled = true;
                    break;
                case Key.F10:
                    if (shiftPressed && !cvm.IsInRenameMode)
                    {
                        vm.IsContextMenuOpen = true;
                        e.Handled = true;
                    }
                    break;
                case Key.Delete:
                    // While renaming, Delete is left to the text box.
                    if (!cvm.IsInRenameMode && vm.CanDelete())
                    {
                        vm.Delete();
                        e.Handled = true;
                    }
                    break;
                case Key.Enter:
                    // Enter is consumed only when Open reports that it acted.
                    if (!cvm.IsInRenameMode && vm.Open())
                    {
                        e.Handled = true;
                    }
                    break;
                case Key.Left:
                    if (controlPressed && !cvm.IsInRenameMode)
                    {
                        // Ctrl + Left
                        var nindentation = vm.Indentation - 1;
                        // Indentation never goes below zero: at 0, Ctrl+Left computes −1 and
                        // stores 0.
                        if (nindentation < 0)
                        {
                            nindentation = 0;
                        }

                        vm.Indentation = nindentation;
                        e.Handled = true;
                    }
                    break;
                case Key.Right:
                    if (controlPressed && !cvm.IsInRenameMode)
                    {
                        // Ctrl + Right
                        var nindentation = vm.Indentation + 1;
                        if (nindentation < 0)
                        {
                            nindentation = 0;
                        }

                        vm.Indentation = nindentation;
                        e.Handled = true;
                    }
                    break;
            }
        }

        private void TreeListBoxContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var vm = (BrowserViewModel)((TreeListBox)sender).DataContext;
            // The view model refreshes its menu just before it opens, so the entries match the
            // current selection.
            vm.RefreshContextMenu();
        }
    }
}
