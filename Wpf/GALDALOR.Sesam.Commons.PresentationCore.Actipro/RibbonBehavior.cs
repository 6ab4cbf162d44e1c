/*
 * Binds an Actipro Ribbon to the RibbonViewModel in its DataContext. On each DataContext change it
 * unsubscribes from the old view model, releases and clears the tabs, tab panel items and
 * contextual tab groups built for it, then subscribes to the new one. It then builds the
 * backstage, tabs, tab panel items, contextual tab groups and quick access items through
 * CreateControl(this). Collection handlers follow later adds, removes and resets, calling
 * OnRemoving(this) before a control is dropped. Property changes forward SelectedTab and
 * IsApplicationMenuOpen to the ribbon. Setting RibbonWindow creates the InputBindings and
 * CommandBindings wrappers for that window.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Extensions;
using GALDALOR.Sesam.Commons.PresentationCore.Ribbon;
using Microsoft.Xaml.Behaviors;
using DataContextChangedEventArgs = System.Windows.DependencyPropertyChangedEventArgs;

namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro
{
    public class RibbonBehavior : Behavior<ActiproSoftware.Windows.Controls.Ribbon.Ribbon>
    {
        /// <summary>
        /// Defaults to null; the change callback builds the binding wrappers whenever a window is
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty RibbonWindowProperty =
                    DependencyProperty.Register(nameof(RibbonWindow),
                                                typeof(RibbonWindow),
                                                typeof(RibbonBehavior),
                                                new PropertyMetadata(null, OnRibbonWindowChanged));

        public RibbonWindow RibbonWindow
        {
            get
            {
                return (RibbonWindow)GetValue(RibbonWindowProperty);
            }
            set
            {
                SetValue(RibbonWindowProperty, value);
            }
        }

        /// <summary>
        /// Ids registered through AddControlId and released through RemoveControlId.
        /// </summary>
        private readonly HashSet<string> controlIds = new HashSet<string>();

        /// <summary>
        /// Stays null until RibbonWindow is set to a window; setting it back to null keeps the last
        /// wrappers.
        /// </summary>
        public CommandBindings CommandBindings { get; private set; }

        public InputBindings InputBindings { get; private set; }

        /// <summary>
        /// A duplicate id is ignored, so the set holds each id once.
        /// </summary>
        public void AddControlId(string id)
        {
            if (!controlIds.Contains(id))
            {
                controlIds.Add(id);
            }
        }

        /// <summary>
        /// Removing an id that is not in the set does nothing.
        /// </summary>
        public void RemoveControlId(string id)
        {
            controlIds.Remove(id);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += OnDataContextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
        }

        /// <summary>
        /// Each non-null window gets brand new wrappers, so bindings held in earlier
        /// InputBindings.Items are not carried over to the new wrapper.
        /// </summary>
        private static void OnRibbonWindowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not RibbonBehavior behavior)
            {
                return;
            }
            if (e.NewValue is not RibbonWindow ribbonWindow)
            {
                return;
            }
            behavior.InputBindings = new InputBindings(ribbonWindow);
            behavior.CommandBindings = new CommandBindings(ribbonWindow);
        }

        private void OnContextualTabGroupsChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddContextualTabGroups(e.NewItems!.Cast<ContextualTabGroupViewModel>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveContextualTabGroups(e.OldItems!.Cast<ContextualTabGroupViewModel>());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ResetContextualTabGroups();
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    throw new NotImplementedException();
            }
        }

        private void RemoveContextualTabGroups(IEnumerable<ContextualTabGroupViewModel> items)
        {
            foreach (var item in items)
            {
                item.OnRemoving(this);
                // Matched by Id rather than DataContext, and only the first group with that Id is
                // removed.
                var contextualTab = AssociatedObject.ContextualTabGroups.FirstOrDefault(x => x.Id == item.Id);
                if (contextualTab is null)
                {
                    continue;
                }
                AssociatedObject.ContextualTabGroups.Remove(contextualTab);
            }
        }
        /// <summary>
        /// On Reset the view model collection is already empty, so the view models to release are
        /// read back from each group's DataContext. A group whose DataContext is not a
        /// ContextualTabGroupViewModel makes the cast throw.
        /// </summary>
        private void ResetContextualTabGroups()
        {
            foreach (ContextualTabGroup item in AssociatedObject.ContextualTabGroups)
            {
                ((ContextualTabGroupViewModel)item.DataContext).OnRemoving(this);
            }
            AssociatedObject.ContextualTabGroups.Clear();
        }

        /// <summary>
        /// Cleanup of the old view model reads the ribbon's current controls, so it has to run
        /// before the new view model's controls are added.
        /// </summary>
        private void OnDataContextChanged(object sender, DataContextChangedEventArgs e)
        {
            if (e.OldValue is RibbonViewModel oldViewModel)
            {
                oldViewModel.Tabs.CollectionChanged -= OnTabsCollectionChanged;
                oldViewModel.TabPanelItems.CollectionChanged -= OnTabPanelItemsCollectionChanged;
                oldViewModel.ContextualTabGroups.CollectionChanged -= OnContextualTabGroupsChanged;
                oldViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                oldViewModel.Backstage.Items.CollectionChanged -= OnBackstageItemsChanged;
                ResetTabs();
                ResetTabPanelItems();
                ResetContextualTabGroups();
            }
            if (e.NewValue is not RibbonViewModel viewModel)
            {
                return;
            }
            
            viewModel.Tabs.CollectionChanged += OnTabsCollectionChanged;
            viewModel.TabPanelItems.CollectionChanged += OnTabPanelItemsCollectionChanged;
            viewModel.ContextualTabGroups.CollectionChanged += OnContextualTabGroupsChanged;
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
            viewModel.Backstage.Items.CollectionChanged += OnBackstageItemsChanged;
            // Tabs, tab panel items and contextual tab groups built from a previous view model are
            // cleared above before the new ones are added.
            SetApplicationMenu(viewModel.Backstage);
            AddTabs(viewModel.Tabs);
            AddTabPanelItems(viewModel.TabPanelItems);
            AddContextualTabGroups(viewModel.ContextualTabGroups);
            // Quick access items are added only here; no collection handler follows later changes
            // to them.
            AddQuickAccessToolBarCommonItems(viewModel.QuickAccessToolBarCommonItems);
        }

        /// <summary>
        /// Any change to the backstage items rebuilds the whole application menu from the view
        /// model that is current at that moment.
        /// </summary>
        private void OnBackstageItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            var viewModel = (RibbonViewModel)AssociatedObject.DataContext;
            SetApplicationMenu(viewModel.Backstage);
        }

        private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            var viewModel = (RibbonViewModel)sender!;
            if (e.PropertyName == nameof(RibbonViewModel.SelectedTab))
            {
                // The ribbon tab is found by Id among ActiveTabs. If no tab matches,
                // FirstOrDefault yields null and the ribbon's selection is cleared, just as when
                // the view model's SelectedTab is null.
                AssociatedObject.SelectedTab = viewModel.SelectedTab is null ? null : AssociatedObject.ActiveTabs.FirstOrDefault(tab => tab.Id == viewModel.SelectedTab.Id);
            }
            else if (e.PropertyName == nameof(RibbonViewModel.IsApplicationMenuOpen))
            {
                AssociatedObject.IsApplicationMenuOpen = viewModel.IsApplicationMenuOpen;
            }
        }

        private void OnTabPanelItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddTabPanelItems(e.NewItems!.Cast<ControlViewModel>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveTabPanelItems(e.OldItems!.Cast<ControlViewModel>());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ResetTabPanelItems();
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    throw new NotImplementedException();
            }
        }

        private void RemoveTabPanelItems(IEnumerable<ControlViewModel> items)
        {
            foreach (var item in items)
            {
                item.OnRemoving(this);
                var control = AssociatedObject.TabPanelItems.OfType<FrameworkElement>().FirstOrDefault(x => x.DataContext == item);
                // Looks the control up by its DataContext and skips the item if none is found.
                if (control is null)
                {
                    continue;
                }
                AssociatedObject.TabPanelItems.Remove(control);
            }
        }

        /// <summary>
        /// After a Reset the view model list is empty, so each control's DataContext supplies the
        /// view model to release. Every tab panel item must be a FrameworkElement whose DataContext
        /// is a ControlViewModel, or the cast throws.
        /// </summary>
        private void ResetTabPanelItems()
        {
            foreach (FrameworkElement item in AssociatedObject.TabPanelItems)
            {
                ((ControlViewModel)item.DataContext).OnRemoving(this);
            }
            AssociatedObject.TabPanelItems.Clear();
        }

        private void OnTabsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddTabs(e.NewItems!.Cast<TabViewModel>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    var removedItems = e.OldItems!.Cast<TabViewModel>();
                    RemoveTabs(removedItems);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ResetTabs();
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// OnRemoving runs first, then every ribbon tab whose Id equals the view model's Id is
        /// removed, so tabs sharing an Id all go together.
        /// </summary>
        private void RemoveTabs(IEnumerable<TabViewModel> items)
        {
            foreach (var item in items)
            {
                item.OnRemoving(this);
                var id = item.Id;
                AssociatedObject.Tabs.RemoveAll(x => x.Id == id);
            }
        }

        /// <summary>
        /// As with the other resets, the released view models come from the tabs' DataContext,
        /// because the view model collection is already empty.
        /// </summary>
        private void ResetTabs()
        {
            foreach (Tab item in AssociatedObject.Tabs)
            {
                ((TabViewModel)item.DataContext).OnRemoving(this);
            }
            AssociatedObject.Tabs.Clear();
        }

        private void SetApplicationMenu(BackstageViewModel backstageViewModel)
        {
            // Each call replaces the application menu with a freshly created control rather than
            // updating the existing one.
            AssociatedObject.ApplicationMenu = (FrameworkElement)backstageViewModel.CreateControl(this);
        }

        private void AddContextualTabGroups(IEnumerable<ContextualTabGroupViewModel> items)
        {
            foreach (var item in items)
            {
                // CreateControl has to return a ContextualTabGroup here, or the cast throws.
                var element = (ContextualTabGroup)item.CreateControl(this);
                AssociatedObject.ContextualTabGroups.Add(element);
            }
        }

        private void AddTabs(IEnumerable<TabViewModel> items)
        {
            foreach (var item in items)
            {
                // Tabs are appended in the order given, so their order follows the view model's
                // enumeration at the time of the call.
                AssociatedObject.Tabs.Add((Tab)item.CreateControl(this));
            }
        }

        private void AddTabPanelItems(IEnumerable<ControlViewModel> items)
        {
            foreach (var item in items)
            {
                // The created control must be a UIElement to enter TabPanelItems.
                // RemoveTabPanelItems later finds it again through its DataContext.
                AssociatedObject.TabPanelItems.Add((System.Windows.UIElement)item.CreateControl(this));
            }
        }

        private void AddQuickAccessToolBarCommonItems(IEnumerable<ControlViewModel> items)
        {
            foreach (var item in items)
            {
                // Items are appended after any quick access items already on the ribbon.
                AssociatedObject.QuickAccessToolBarCommonItems.Add((System.Windows.UIElement)item.CreateControl(this));
            }
        }
    }
}
