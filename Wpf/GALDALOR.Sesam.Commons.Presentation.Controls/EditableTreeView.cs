/*
 * TreeView that creates EditableTreeViewItem containers and tags its top-level containers with
 * position flags: whether each is in the first level, is the first item and is the only item. Item
 * styles can use these flags. Dropping is allowed by default. An EditBoxAdorner is created once
 * per tree and is placed on the adorner layer while the tree is loaded and taken off when it
 * unloads. When items are removed, OnItemsChanged selects a nearby container and refreshes the
 * first-item flags on it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
    public class EditableTreeView : TreeView
    {
        static EditableTreeView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditableTreeView), new FrameworkPropertyMetadata(typeof(EditableTreeView)));
            // Overrides AllowDrop metadata so every instance accepts drops unless a style or local
            // value turns this off.
            UIElement.AllowDropProperty.OverrideMetadata(typeof(EditableTreeView), new FrameworkPropertyMetadata(true));
        }

        public EditableTreeView()
            : base()
        {
            this.editBoxAdorner = new EditBoxAdorner(this);
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Creates the ComponentResourceKey the first time it is read and returns that same
        /// instance afterwards, so styles and lookups share one key.
        /// </summary>
        public static ResourceKey EditTextBoxStyleKey
        {
            get
            {
                if (editTextBoxStyleKey == null)
                {
                    editTextBoxStyleKey = new ComponentResourceKey(typeof(EditableTreeView), "EditTextBoxStyleKey");
                }
                return editTextBoxStyleKey;
            }
        }

        internal System.Windows.Threading.DispatcherTimer DoubleClickTimer { get; set; }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new EditableTreeViewItem();
        }
        
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is EditableTreeViewItem);
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if(e.Action==System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                // Only removals at index 2 or later are handled. The container two places before
                // the removed index is selected, for example removing index 4 selects index 2.
                // Removing index 0 or 1 leaves the selection alone.
                if (e.OldStartingIndex-1 > 0)
                {
                    var updatedItem=base.ItemContainerGenerator.ContainerFromIndex(e.OldStartingIndex - 2) as EditableTreeViewItem;
                    if (updatedItem != null)
                    {
                        updatedItem.IsSelected = true;
                        // When that container is at index 0, its first-item flag is set again and
                        // the single-item flag is recomputed from the remaining count.
                        if(e.OldStartingIndex-2==0)
                        {
                            updatedItem.IsFirstItemInFirstLevel = true;
                            updatedItem.HasOneItemInFirstLevel = this.Items.Count == 1;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Only top-level containers reach this override, because nested containers are prepared by
        /// their parent TreeViewItem. That is why IsInFirstLevel is set to true without a check.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            int count = this.Items.Count;
            if (count > 0)
            {
                var fileItem = element as EditableTreeViewItem;
                if (fileItem != null)
                {
                    var index = base.ItemContainerGenerator.IndexFromContainer(element);
                    fileItem.IsFirstItemInFirstLevel = index == 0;
                    // This is computed from the count at the moment this container is prepared,
                    // and other containers keep their earlier values.
                    fileItem.HasOneItemInFirstLevel = count == 1;
                    // A container prepared at index 0 moves any earlier first item down to index
                    // 1, so that container's first-item flag is cleared.
                    if (fileItem.IsFirstItemInFirstLevel && count > 1)
                    {
                        var fileItemOne = base.ItemContainerGenerator.ContainerFromIndex(1) as EditableTreeViewItem;
                        if (fileItemOne != null)
                            fileItemOne.IsFirstItemInFirstLevel = false;
                    }

                    fileItem.IsInFirstLevel = true;
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                // Loaded can fire more than once. The adorner is only added while it has no visual
                // parent, so it never goes in twice.
                if (VisualTreeHelper.GetParent(editBoxAdorner) == null)
                    layer.Add(editBoxAdorner);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                // The adorner is removed when the tree unloads, so the next Loaded can add it to
                // whichever adorner layer is current then.
                layer.Remove(editBoxAdorner);
            }
        }
        private static ResourceKey editTextBoxStyleKey;
        private readonly EditBoxAdorner editBoxAdorner;
    }
}
