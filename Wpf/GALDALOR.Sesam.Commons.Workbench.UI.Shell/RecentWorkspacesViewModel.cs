/*
 * Extends the ribbon's recent-workspaces list with an open action. The context menu gets a leading
 * localized open entry, followed by the base class's items. The cached open command loads the
 * chosen workspace unless it is already the current one. After every open attempt, a message is
 * published asking the application menu to close.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using GALDALOR.Sesam.Commons.PresentationCore.Actipro;
using GALDALOR.Sesam.Commons.PresentationCore.Ribbon;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
    public class RecentWorkspacesViewModel : PresentationCore.Ribbon.RecentWorkspacesViewModel
    {
        private readonly IPresentationWorkspaceService presentationWorkspaceService;
        private readonly IWorkspaceService workspaceService;
        private ICommand openWorkspaceCommand;

        private enum LocalizationKeys
        {
            OpenWorkspace
        }

        public RecentWorkspacesViewModel(ILocalizationService localizationService,
            IPresentationWorkspaceService presentationWorkspaceService, IWorkspaceService workspaceService, IRecentWorkspacesService recentWorkspacesService,IEventAggregator eventAggregator) : base(localizationService,
            recentWorkspacesService,eventAggregator)
        {
            this.presentationWorkspaceService = presentationWorkspaceService;
            this.workspaceService = workspaceService;
        }

        /// <summary>
        /// Created on first read and reused afterwards, so bindings always see the same command
        /// instance.
        /// </summary>
        public override ICommand OpenWorkspaceCommand => openWorkspaceCommand ?? (openWorkspaceCommand = new DelegateCommand<RecentWorkspaceItemViewModel>(OpenWorkspace));

        protected override IList<MenuItemViewModel> CreateContextMenuItems()
        {
            // A throwaway parent item collects the entries, and only its Items list is returned.
            var contextMenuItems = new MenuItemViewModel(this, this, null);

            var openWorkspaceText = LocalizationService.GetString(LocalizationKeys.OpenWorkspace, typeof(RecentWorkspacesViewModel));
            // The text is already translated by GetString, hence localized: false; the parameter
            // is SelectedItem as it stands when the menu is built.
            contextMenuItems.Add(openWorkspaceText, OpenWorkspaceCommand, localized: false).CommandParameter = SelectedItem;

            foreach (var menuItemViewModel in base.CreateContextMenuItems())
            {
                contextMenuItems.Items.Add(menuItemViewModel);
            }

            return contextMenuItems.Items;
        }

        private void OpenWorkspace(RecentWorkspaceItemViewModel itemViewModel)
        {
            var currentWorkspace = workspaceService.GetCurrentWorkspace();
            // Paths compare case-insensitively, so with C:\Work\a.wsp open, choosing c:\work\A.WSP
            // skips reopening; the menu still closes either way.
            if (currentWorkspace == null || !currentWorkspace.GetFileName().Equals(itemViewModel.FullPath, StringComparison.OrdinalIgnoreCase))
            {
                presentationWorkspaceService.Open(itemViewModel.FullPath);
            }
            EventAggregator.Publish(new RequestCloseApplicationMenuMessage());
        }
    }
}
