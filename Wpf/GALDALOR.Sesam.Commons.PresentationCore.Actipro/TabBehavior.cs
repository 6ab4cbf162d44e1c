/*
 * Keeps the Group controls inside a ribbon Tab in step with the Groups collection of the
 * TabViewModel that is the tab's DataContext. When the DataContext changes, the behavior unhooks
 * the old view model's collection and removes its groups, then hooks the new collection and builds
 * a control for each group through the shared RibbonBehavior. After that, Add and Remove
 * notifications add or remove the matching controls, while Replace, Move and Reset are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Extensions;
using GALDALOR.Sesam.Commons.PresentationCore.Ribbon;
using TabViewModel = GALDALOR.Sesam.Commons.PresentationCore.Ribbon.TabViewModel;
using ControlViewModel = GALDALOR.Sesam.Commons.PresentationCore.Ribbon.ControlViewModel;
using GroupViewModel = GALDALOR.Sesam.Commons.PresentationCore.Ribbon.GroupViewModel;

namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro
{
    public class TabBehavior : Microsoft.Xaml.Behaviors.Behavior<Tab>
    {
        /// <summary>
        /// Shared ribbon behavior that is passed to each group when its control is created and when
        /// it is removed.
        /// </summary>
        private readonly RibbonBehavior root;

        public TabBehavior(RibbonBehavior root)
        {
            this.root = root;
        }

        /// <summary>
        /// Reference comparison against the current DataContext; AssociatedObject is null until the
        /// behavior is attached, so this must be called only after attaching.
        /// </summary>
        public bool Matches(TabViewModel viewModel)
        {
            return AssociatedObject.DataContext == viewModel;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Groups are built only when the DataContext changes after attaching; a DataContext
            // that was already set when the behavior attaches raises no event here.
            AssociatedObject.DataContextChanged += OnDataContextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.DataContextChanged -= OnDataContextChanged;
        }

        private void AddGroups(IEnumerable<GroupViewModel> items)
        {
            foreach (var item in items)
            {
                // Controls are appended in enumeration order, and CreateControl must return a
                // Group or the cast throws.
                AssociatedObject.Items.Add((Group) item.CreateControl(root));
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is TabViewModel oldTabViewModel)
            {
                // The handler is removed before the groups so that the old collection no longer
                // drives this tab.
                oldTabViewModel.Groups.CollectionChanged -= OnGroupsCollectionChanged;
                RemoveGroups(oldTabViewModel.Groups);
            }

            // A null DataContext, or one of another type, leaves the tab without groups from this
            // behavior.
            if (e.NewValue is not TabViewModel newTabViewModel) return;

            newTabViewModel.Groups.CollectionChanged += OnGroupsCollectionChanged;
            AddGroups(newTabViewModel.Groups);
        }

        private void OnGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddGroups(e.NewItems.Cast<GroupViewModel>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveGroups(e.OldItems.Cast<GroupViewModel>());
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                default:
                    break;
            }
        }

        private void RemoveGroups(IEnumerable<GroupViewModel> items)
        {
            foreach (var item in items)
            {
                // OnRemoving runs before the control leaves the tab, and every tab item with the
                // same Id is then removed.
                item.OnRemoving(root);

                var id = item.Id;

                AssociatedObject.Items.RemoveAll(x => x.Id == id);
            }
        }
    }
}
