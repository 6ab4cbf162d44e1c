/*
 * Drives the tools window for the current selection. The window is shown only when the type of
 * some selected concept has a tools view with at least one tab, and hidden otherwise. Each
 * selection change is recorded in a concept navigator so the Back and Forward commands can restore
 * earlier selections. Opening or closing a workspace clears that history. A selected-tab item in a
 * selection message also sets SelectedTabId.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.Localization;
using GALDALOR.Sesam.Commons.ConceptCore.Reporting;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// This is the viewmodel for the tools window.
    /// </summary>
    public class ToolsViewModel : SelectedConceptsViewModel
    {
        /// <summary>
        /// History of selections, each stored as a list of concepts. Its CanBack and CanForward
        /// decide whether the two commands are enabled.
        /// </summary>
        private readonly ConceptNavigator<List<IConcept>> conceptNavigator;
        /// <summary>
        /// Can be null; ShowTool is only called on it through a null-conditional.
        /// </summary>
        private readonly IViewManager viewManager;

        private string selectedTabId;

        /// <summary>
        /// The keys used when getting localized values for the view.
        /// </summary>
        private enum LocalizationKeys
        {
            Title
        }

        /// <summary>
        /// Initializes a new instance of the ToolsViewModel class.
        /// </summary>
        /// <param name="localizationService">The localization service.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="workspaceService">Service for managing workspaces.</param>
        /// <param name="scriptingEnvironment">Service that handles scripting.</param>
        /// <param name="dialogService">Service for managing dialogs.</param>
        /// <param name="messageBoxService">Service for managing message boxes.</param>
        /// <param name="viewManager">Service for managing views.</param>
        public ToolsViewModel(ILocalizationService localizationService, IEventAggregator eventAggregator,
                                   IWorkspaceService workspaceService, IScriptingEnvironment scriptingEnvironment,
                                   IDialogService dialogService, IMessageBoxService messageBoxService, IViewManager viewManager)
            : base(localizationService, eventAggregator, workspaceService, scriptingEnvironment, dialogService, messageBoxService, null)
        {
            Title = this.GetLocalizedString(LocalizationKeys.Title);
            conceptNavigator = new ConceptNavigator<List<IConcept>>();
            this.viewManager = viewManager;

            this.BackCommand = new DelegateCommand(this.Back, conceptNavigator.CanBack);
            this.ForwardCommand = new DelegateCommand(this.Forward, conceptNavigator.CanForward);

            // Property items for this window come from a local operator set up for the tools view.
            this.PropertyItemFactory = new LocalPropertyGridOperator(localizationService, workspaceService, PropertyViewType.ToolsView);

            // The window starts hidden until a selection qualifies.
            this.HideToolsWindow();
        }

        public ICommand BackCommand { get; private set; }
        public ICommand ForwardCommand { get; private set; }

        public string SelectedTabId
        {
            get
            {
                return this.selectedTabId;
            }
            set
            {
                SetValue(ref this.selectedTabId, value, nameof(SelectedTabId));
            }
        }

        protected override void OnSelectionChanged(SelectionChangedMessage msg)
        {
            base.OnSelectionChanged(msg);

            // Each new selection is recorded after the one shown before it, so Back and Forward
            // can return to earlier selections.
            conceptNavigator.Navigate(conceptNavigator.Current, SelectedConcepts.ToList());

            // Only the first selected-tab item is used, and SelectedTabId keeps its value when the
            // message has none.
            if (msg.SelectedItems.Any(c => c is SelectedTab))
            {
                SelectedTabId = ((SelectedTab)msg.SelectedItems.First(c => c is SelectedTab)).TabId;
            }

            ShowToolsWindowIfNeeded(msg.SelectedItems);
        }

        protected override void OnWorkspaceChanged(WorkspaceChangedMessage msg)
        {
            base.OnWorkspaceChanged(msg);

            switch (msg.Action)
            {
                case WorkspaceChangeAction.Opened:
                case WorkspaceChangeAction.Closed:
                    // The history is dropped so Back cannot return to concepts from a workspace
                    // that has since been opened or closed.
                    conceptNavigator.Reset();
                    break;
            }
        }

        #region Private Methods

        /// <summary>
        /// A null selection hides the window. A selection with no SelectedConcept items, such as
        /// one holding only a tab, leaves visibility as it is.
        /// </summary>
        private void ShowToolsWindowIfNeeded(IEnumerable<object> selectedItems)
        {
            if (selectedItems == null)
            {
                this.HideToolsWindow();

                return;
            }

            var selectedConcepts = selectedItems.OfType<SelectedConcept>().ToList();

            if (selectedConcepts.Count == 0)
            {
                return;
            }

            // Tools views are looked up through the localization service when it implements
            // IToolsViewProvider; otherwise the window is hidden.
            var toolsViewProvider = this.LocalizationService as IToolsViewProvider;

            if (toolsViewProvider != null)
            {
                foreach (var selectedConcept in selectedConcepts)
                {
                    // A type with no tools view yields null, so the comparison is false and that
                    // concept does not count. For example, with concepts A (no view) and B (two
                    // tabs), the window is shown when B is reached.
                    if (toolsViewProvider.GetToolsView(selectedConcept.Concept.GetType())?.Tabs.Count > 0)
                    {
                        this.ShowToolsWindow();
                        // The properties tool is also brought up alongside the tools window.
                        this.viewManager?.ShowTool<PropertiesViewModel>();

                        return;
                    }
                }
            }

            this.HideToolsWindow();
        }

        private void HideToolsWindow()
        {
            this.IsVisible = false;
        }

        private void ShowToolsWindow()
        {
            this.IsVisible = true;
        }

        private void Back()
        {
            // The selection is replaced by the earlier entry the navigator steps back to.
            SelectedConcepts = conceptNavigator.Back();
        }

        private void Forward()
        {
            SelectedConcepts = conceptNavigator.Forward();
        }

        #endregion
    }
}
