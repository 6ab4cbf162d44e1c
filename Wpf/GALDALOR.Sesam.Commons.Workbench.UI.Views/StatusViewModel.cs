/*
 * Keeps a flat list of validation status items, one for each error entry of each property of each
 * object in the current workspace, and shows it through a list view over the same collection.
 * Update rebuilds the list in full when a workspace opens or closes, when the selected-only filter
 * changes, and on each selection change while that filter is on. Validation-change and detach
 * messages are queued through the dispatcher and patch the list in place instead of rebuilding it.
 * The go-to command writes the chosen item's concept back into the workspace selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// This is the viewmodel for the status window, listing validation errors and warnings.
    /// </summary>
    public class StatusViewModel : ToolViewModel
    {
        /// <summary>
        /// Update uses it to read the workspace and the selection, and GotoError uses it to write
        /// the selection.
        /// </summary>
        private readonly IWorkspaceService workspaceService;

        /// <summary>
        /// The keys used when getting localized values for the view.
        /// </summary>
        private enum LocalizationKeys
        {
            Title
        }

        public StatusViewModel(ILocalizationService localizationService, IWorkspaceService workspaceService,
                               IEventAggregator eventAggregator, IDispatcherService dispatcherService)
            : base(localizationService)
        {
            this.workspaceService = workspaceService;

            // Without an aggregator nothing here triggers a rebuild on its own, so the list is
            // only refreshed when the filter property is set.
            if (eventAggregator != null)
            {
                // Workspace open and close messages call the handler directly, while the three
                // handlers below are queued through dispatcherService.
                eventAggregator.Subscribe<WorkspaceChangedMessage>(this.WorkspaceChanged);
                // With the filter on, a new selection changes which items are listed.
                eventAggregator.Subscribe<SelectionChangedMessage>(m => { if (this.ShowErrorsAndWarningsForSelectedConcepts) this.Update(); });
                // These handlers change StatusItems, which backs StatusItemsView, so each one is
                // queued with BeginInvoke instead of running inline on the publishing thread.
                eventAggregator.Subscribe<ValidationErrorsChangedMessage>(m => dispatcherService.BeginInvoke(() => this.ValidationErrorsChanged(m)));
                // Both detach message kinds are passed to the same handler.
                eventAggregator.Subscribe<WorkspaceObjectDetachedMessage>(m => dispatcherService.BeginInvoke(() => this.HandleWorkspaceObjectDetached(m)));
                eventAggregator.Subscribe<SlimWorkspaceObjectDetachedMessage>(m => dispatcherService.BeginInvoke(() => this.HandleWorkspaceObjectDetached(m)));
            }

            Title = this.GetLocalizedString(LocalizationKeys.Title);
            this.StatusItems = new ObservableCollection<StatusItem>();
            // The view wraps the same collection instance, so each add and remove on StatusItems
            // shows through it.
            this.StatusItemsView = new ListCollectionView(this.StatusItems);
            this.GoToErrorCommand = new DelegateCommand(this.GotoError);
        }

        public ICommand GoToErrorCommand { get; private set; }

        public StatusItem SelectedItem { get; set; }

        private bool showErrorsAndWarningsForSelectedConcepts;

        /// <summary>
        /// Assigning a new value rebuilds the list at once, and assigning the current value returns
        /// early without a rebuild.
        /// </summary>
        public bool ShowErrorsAndWarningsForSelectedConcepts
        {
            get { return this.showErrorsAndWarningsForSelectedConcepts; }
            set
            {
                if (this.showErrorsAndWarningsForSelectedConcepts == value)
                {
                    return;
                }

                this.showErrorsAndWarningsForSelectedConcepts = value;
                this.Update();
            }
        }

        public ObservableCollection<StatusItem> StatusItems { get; private set; }

        public ListCollectionView StatusItemsView { get; set; }

        protected virtual IEnumerable<MenuItemViewModel> CreateContextMenuViewModel()
        {
            return null;
        }

        #region Private Methods

        /// <summary>
        /// The workspace selection is replaced by just this item's concept, with this view model
        /// passed as the sender, and nothing happens when no item is selected.
        /// </summary>
        private void GotoError()
        {
            if (this.SelectedItem == null)
            {
                return;
            }

            this.workspaceService.SetSelectedConcepts(this, new IConcept[] { this.SelectedItem.Concept });
        }

        /// <summary>
        /// Clears the list and re-adds every error. For example, with the filter on, selection {A},
        /// and A having two errors on "Length", the list ends with two items for A and none for
        /// unselected objects.
        /// </summary>
        private void Update()
        {
            var workspace = this.workspaceService.GetCurrentWorkspace();
            // The lookup is keyed by the selected objects themselves, so the filter below can test
            // each descendant with Contains.
            var selectedConcepts = this.workspaceService.GetSelectedConcepts().ToLookup(o => (ValidatableObject)o);

            if (workspace == null)
            {
                this.StatusItems.Clear();

                return;
            }

            this.StatusItems.Clear();

            foreach (var relationalObject in workspace.GetDescendants(true))
            {
                var validatableObject = (ValidatableObject)relationalObject;

                // With the filter off every descendant is listed, and with it on only descendants
                // found in the selection are listed.
                if (!this.ShowErrorsAndWarningsForSelectedConcepts || selectedConcepts.Contains(validatableObject))
                {
                    foreach (var errorGrouping in validatableObject.GetErrors())
                    {
                        foreach (var errorEntry in errorGrouping)
                        {
                            // Each item records the entry, the object it belongs to and the
                            // property name, which is the grouping key.
                            this.StatusItems.Add(new StatusItem(errorEntry, relationalObject, errorGrouping.Key));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Diffs the items already listed for one source against its current errors. Items
        /// (Length,"too short") and (Name,"empty") with current errors Length:["too short"] and
        /// Mass:["negative"] give: Length kept, Mass added, Name removed.
        /// </summary>
        private void ValidationErrorsChanged(ValidationErrorsChangedMessage obj)
        {
            // These are the removal candidates. Each match found below is taken off this list, so
            // whatever remains at the end no longer has a matching error.
            var remainingItems = this.StatusItems.Where(i => i.Source == obj.Source).ToList();

            foreach (var errorGrouping in obj.Source.GetErrors())
            {
                foreach (var errorEntry in errorGrouping)
                {
                    // Items match on property name and message text. A duplicate message is paired
                    // one to one, because each matched item is removed from the candidates once it
                    // is used.
                    var existingItem = remainingItems.FirstOrDefault(i => i.PropertyName == errorGrouping.Key && i.Message == errorEntry.ErrorMessage);

                    if (existingItem != null)
                    {
                        remainingItems.Remove(existingItem);
                    }
                    else
                    {
                        this.StatusItems.Add(new StatusItem(errorEntry, (IRelationalObject)obj.Source, errorGrouping.Key));
                    }
                }
            }

            foreach (var item in remainingItems)
            {
                this.StatusItems.Remove(item);
            }
        }

        /// <summary>
        /// Only Opened and Closed trigger a rebuild, and other actions leave the list unchanged.
        /// </summary>
        private void WorkspaceChanged(WorkspaceChangedMessage m)
        {
            switch (m.Action)
            {
                case WorkspaceChangeAction.Opened:
                case WorkspaceChangeAction.Closed:
                    this.Update();
                    break;
            }
        }

        /// <summary>
        /// Removes items whose source or concept is the detached object or any of its descendants.
        /// </summary>
        private void HandleWorkspaceObjectDetached(WorkspaceObjectMessage message)
        {
            foreach (var workspaceObject in message.WorkspaceObject.GetDescendants(true))
            {
                // ToArray takes a snapshot first, because removing from StatusItems while a LINQ
                // query is still enumerating it would throw.
                var itemsToRemove = this.StatusItems.Where(si => si.Source == workspaceObject || si.Concept == workspaceObject).ToArray();

                foreach (var item in itemsToRemove)
                {
                    this.StatusItems.Remove(item);
                }
            }
        }

        #endregion
    }
}
