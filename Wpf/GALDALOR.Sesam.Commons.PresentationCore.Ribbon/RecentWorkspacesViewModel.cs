/*
 * Exposes the recent-workspaces list to the view and keeps it in step with
 * IRecentWorkspacesService. The constructor fills the list from the service and subscribes to
 * RecentWorkspacesChangedMessage, and each message rebuilds the whole list from the service. The
 * pin and remove commands write only to the service; the list is replaced only in the constructor
 * and in the message handler. OnClosed drops the subscriptions. The open command never executes
 * unless a subclass overrides it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon
{
    public class RecentWorkspacesViewModel : ViewModelBase
    {
        private readonly GALDALOR.Commons.ModelCore.ObservableList<RecentWorkspaceItemViewModel> recentWorkspaces = new ();
        protected readonly IEventAggregator EventAggregator;
        protected readonly IRecentWorkspacesService RecentWorkspacesService;
        /// <summary>
        /// Holds the tokens taken in the constructor so that OnClosed can unsubscribe them; without
        /// this, the handler stays registered with the aggregator after the view closes.
        /// </summary>
        private readonly IList<SubscriptionToken> subscriptionTokens;
        private ICommand removeWorkspaceCommand;
        private RecentWorkspaceItemViewModel selectedItem;
        private ICommand togglePinStatusCommand;

        public RecentWorkspacesViewModel(ILocalizationService localizationService, IRecentWorkspacesService recentWorkspacesService, IEventAggregator eventAggregator) : base(localizationService)
        {
            this.RecentWorkspacesService = recentWorkspacesService;
            this.EventAggregator = eventAggregator;

            IEnumerable<RecentWorkspaceItemViewModel> items = this.RecentWorkspacesService.GetRecentWorkspaceItems().Select(x => new RecentWorkspaceItemViewModel(x));
            this.recentWorkspaces.ReplaceRange(items);

            this.subscriptionTokens = new List<SubscriptionToken>()
            {
                eventAggregator.Subscribe<RecentWorkspacesChangedMessage>(HandleRecentWorkspacesChanged),
            };
        }

        public override void OnClosed()
        {
            foreach (SubscriptionToken token in this.subscriptionTokens)
            {
                this.EventAggregator.Unsubscribe(token);
            }

            base.OnClosed();
        }

        public virtual ImageSource PinnedIcon => IconProvider.GetIcon(typeof(RecentWorkspacesViewModel).Assembly, "Pinned");

        public System.Collections.ObjectModel.ObservableCollection<RecentWorkspaceItemViewModel> RecentWorkspaces => this.recentWorkspaces;

        /// <summary>
        /// Created on first access and then cached, so bindings get the same command instance on
        /// every read; OpenWorkspaceCommand, by contrast, builds a new command each time.
        /// </summary>
        public ICommand RemoveWorkspaceCommand => this.removeWorkspaceCommand ?? (this.removeWorkspaceCommand = new DelegateCommand<RecentWorkspaceItemViewModel>(this.RemoveWorkspace));

        public RecentWorkspaceItemViewModel SelectedItem { get => this.selectedItem; set => SetValue(ref this.selectedItem, value); }

        /// <summary>
        /// True only when there is at least one pinned item and at least one unpinned item: two
        /// pinned and one unpinned gives true, while three pinned gives false. Only
        /// HandleRecentWorkspacesChanged raises its change notification.
        /// </summary>
        public bool ShowSeparator => this.recentWorkspaces.Any(x => x.IsPinned) && this.recentWorkspaces.Any(x => !x.IsPinned);

        public ICommand TogglePinStatusCommand => this.togglePinStatusCommand ?? (this.togglePinStatusCommand = new DelegateCommand<RecentWorkspaceItemViewModel>(this.TogglePinStatus));

        public virtual ImageSource UnpinnedIcon => IconProvider.GetIcon(typeof(RecentWorkspacesViewModel).Assembly, "Unpinned");

        public virtual ImageSource WorkspaceIcon => IconProvider.GetIcon(typeof(RecentWorkspacesViewModel).Assembly, "RecentWorkspace");
        
        /// <summary>
        /// Rebuilt on every read from the current SelectedItem, so the labels and parameters follow
        /// the latest selection.
        /// </summary>
        public IList<MenuItemViewModel> ContextMenuItems => this.CreateContextMenuItems();
        
        public virtual ICommand OpenWorkspaceCommand => new DelegateCommand<RecentWorkspaceItemViewModel>(_ => {}, _ => false);

        /// <summary>
        /// Reads SelectedItem.IsPinned, so SelectedItem must be non-null when ContextMenuItems is
        /// read. The selected item picks the pin or unpin label and becomes the CommandParameter of
        /// both entries. The labels are already localized here, so Add is told localized: false.
        /// </summary>
        protected virtual IList<MenuItemViewModel> CreateContextMenuItems()
        {
            MenuItemViewModel contextMenu = new MenuItemViewModel(this, this);

            //Pin/unpin
            string togglePinStatusKey = this.LocalizationService.GetString(this.SelectedItem.IsPinned ? LocalizationKeys.UnpinFromList : LocalizationKeys.PinToList, typeof(RecentWorkspacesViewModel));
            contextMenu.Add(togglePinStatusKey, this.TogglePinStatusCommand, localized: false).CommandParameter = this.SelectedItem;

            //Remove from Recent list
            string removeRecentWorkspaceKey = this.LocalizationService.GetString(LocalizationKeys.RemoveFromList, typeof(RecentWorkspacesViewModel));
            contextMenu.Add(removeRecentWorkspaceKey, this.RemoveWorkspaceCommand, localized: false).CommandParameter = this.SelectedItem;

            return contextMenu.Items;
        }

        /// <summary>
        /// Copies the path, pin flag and last-opened time into a new RecentWorkspaceItem, because
        /// the service calls take that model type rather than the view model.
        /// </summary>
        private static RecentWorkspaceItem GetRecentWorkspaceItem(RecentWorkspaceItemViewModel itemViewModel)
        {
            RecentWorkspaceItem recentWorkspaceItem = new ()
            {
                FullPath = itemViewModel.FullPath,
                IsPinned = itemViewModel.IsPinned,
                LastOpenedTime = itemViewModel.LastOpenedTime
            };

            return recentWorkspaceItem;
        }

        /// <summary>
        /// Replaces the whole list rather than merging it, so every item view model is new after
        /// each message; SelectedItem is not changed here and keeps referring to the earlier
        /// object.
        /// </summary>
        private void HandleRecentWorkspacesChanged(RecentWorkspacesChangedMessage msg)
        {
            IEnumerable<RecentWorkspaceItemViewModel> items = this.RecentWorkspacesService.GetRecentWorkspaceItems().Select(x => new RecentWorkspaceItemViewModel(x));
            this.recentWorkspaces.ReplaceRange(items);

            this.RaisePropertyChanged(nameof(this.ShowSeparator));
        }

        /// <summary>
        /// Clears the selection after asking the service to remove the item; the list itself
        /// shrinks only when HandleRecentWorkspacesChanged runs.
        /// </summary>
        private void RemoveWorkspace(RecentWorkspaceItemViewModel itemViewModel)
        {
            this.RecentWorkspacesService.RemoveRecentWorkspaceItem(GetRecentWorkspaceItem(itemViewModel));

            this.SelectedItem = null;
        }

        /// <summary>
        /// Flips the flag on the view model first, so that the copy sent to the service carries the
        /// new pin state; the item then stays selected.
        /// </summary>
        private void TogglePinStatus(RecentWorkspaceItemViewModel itemViewModel)
        {
            itemViewModel.IsPinned = !itemViewModel.IsPinned;
            this.RecentWorkspacesService.AddOrUpdateRecentWorkspaceItem(GetRecentWorkspaceItem(itemViewModel));

            this.SelectedItem = itemViewModel;
        }

        private enum LocalizationKeys
        {
            UnpinFromList,
            PinToList,
            RemoveFromList,
        }
    }
}
