/*
 * Fills an Actipro contextual tab group with tabs built from the Tabs collection of the
 * ContextualTabGroupViewModel in its data context. A data context change moves the
 * CollectionChanged subscription from the old view model to the new one and adds a tab for every
 * entry already present. Later Add and Remove notifications add or remove single tabs. Tabs are
 * created through each view model's CreateControl with the shared RibbonBehavior, and removal
 * finds a tab again by matching Id rather than by a stored reference.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ControlViewModel = GALDALOR.Sesam.Commons.PresentationCore.Ribbon.ControlViewModel;
using TabViewModel = GALDALOR.Sesam.Commons.PresentationCore.Ribbon.TabViewModel;
using ContextualTabGroup = ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextualTabGroup;
using ContextualTabGroupViewModel = GALDALOR.Sesam.Commons.PresentationCore.Ribbon.ContextualTabGroupViewModel;
using Microsoft.Xaml.Behaviors;

namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro
{
    public class ContextualTabGroupBehavior : Behavior<ContextualTabGroup>
    {
        private readonly RibbonBehavior root;

        public ContextualTabGroupBehavior(RibbonBehavior root)
        {
            this.root = root;
        }

        /// <summary>
        /// Compares by reference, because DataContext is typed as object.
        /// </summary>
        public bool Matches(ContextualTabGroupViewModel viewModel)
        {
            return base.AssociatedObject.DataContext == viewModel;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            base.AssociatedObject.DataContextChanged += OnDataContextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            base.AssociatedObject.DataContextChanged -= OnDataContextChanged;
        }

        private ActiproSoftware.Windows.Controls.Ribbon.Controls.Tab CreateTab(TabViewModel tabViewModel)
        {
            // The cast throws InvalidCastException if CreateControl returns anything other than a
            // Tab.
            return (ActiproSoftware.Windows.Controls.Ribbon.Controls.Tab)tabViewModel.CreateControl(root);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ContextualTabGroupViewModel contextualTabGroupViewModel)
            {
                contextualTabGroupViewModel.Tabs.CollectionChanged -= OnTabsCollectionChanged;
            }
            if (e.NewValue is ContextualTabGroupViewModel contextualTabGroupViewModel2)
            {
                contextualTabGroupViewModel2.Tabs.CollectionChanged += OnTabsCollectionChanged;
                // Adds tabs for entries that existed before the subscription, since no Add
                // notification will arrive for them.
                AddTabs(contextualTabGroupViewModel2.Tabs);
            }
        }

        private void OnTabsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddTabs(e.NewItems.Cast<TabViewModel>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveTabs(e.OldItems.Cast<TabViewModel>());
                    break;
            }
        }

        private void AddTabs(IEnumerable<TabViewModel> items)
        {
            foreach (TabViewModel item in items)
            {
                base.AssociatedObject.Items.Add(CreateTab(item));
            }
        }

        private void RemoveTabs(IEnumerable<TabViewModel> items)
        {
            foreach (TabViewModel item in items)
            {
                // Called even when no tab with a matching Id is found.
                item.OnRemoving(root);
                // Takes the first tab whose Id equals the view model's Id; with duplicate Ids only
                // that first tab is removed, and with no match the items stay unchanged.
                ActiproSoftware.Windows.Controls.Ribbon.Controls.Tab tab = base.AssociatedObject.Items.Cast<ActiproSoftware.Windows.Controls.Ribbon.Controls.Tab>().FirstOrDefault((ActiproSoftware.Windows.Controls.Ribbon.Controls.Tab x) => x.Id == item.Id);
                if (tab != null)
                {
                    base.AssociatedObject.Items.Remove(tab);
                }
            }
        }
    }
}
