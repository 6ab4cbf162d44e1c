using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// Properties pane for the selected concepts, with back and forward through earlier selections.
    /// </summary>
    public class PropertiesViewModel : SelectedConceptsViewModel
    {
        private readonly ConceptNavigator<List<IConcept>> conceptNavigator;
        private string selectedTabId;

        public PropertiesViewModel(
            ILocalizationService localizationService,
            IEventAggregator eventAggregator,
            IWorkspaceService workspaceService,
            IScriptingEnvironment scriptingEnvironment,
            IDialogService dialogService,
            IMessageBoxService messageBoxService,
            ITelemetryLogger telemetryLogger)
            : base(
                localizationService,
                eventAggregator,
                workspaceService,
                scriptingEnvironment,
                dialogService,
                messageBoxService,
                telemetryLogger)
        {
            Title = this.GetLocalizedString(LocalizationKeys.Title);

            conceptNavigator = new ConceptNavigator<List<IConcept>>();
            // CanBack and CanForward only reflect the navigator's state when the command's
            // can-execute is re-queried.
            BackCommand = new DelegateCommand(Back, conceptNavigator.CanBack);
            ForwardCommand = new DelegateCommand(Forward, conceptNavigator.CanForward);

            // The grid shows attribute-type properties through the local operator.
            PropertyItemFactory = new LocalPropertyGridOperator(localizationService, workspaceService, PropertyViewType.PropertiesView);
        }

        /// <summary>
        /// Command fired for the back concept navigatation.
        /// </summary>
        public ICommand BackCommand { get; private set; }

        /// <summary>
        /// Command fired for the forward concept navigation.
        /// </summary>
        public ICommand ForwardCommand { get; private set; }


        /// <summary>
        /// Gets or sets the SelectedTabId.
        /// </summary>
        public string SelectedTabId
        {
            get => selectedTabId;

            set => this.SetValue(ref selectedTabId, value);
        }

        /// <summary>
        /// Fired when the selection changes.
        /// </summary>
        /// <param name="msg">The selection change message.</param>
        protected override void OnSelectionChanged(SelectionChangedMessage msg)
        {
            base.OnSelectionChanged(msg);

            // Each new selection is recorded after the one shown before it, so Back and Forward
            // can return to earlier selections.
            conceptNavigator.Navigate(conceptNavigator.Current, SelectedConcepts.ToList());

            // The first SelectedTab in the selection sets the tab; later ones are ignored.
            if (msg.SelectedItems.Any(c => c is SelectedTab))
            {
                SelectedTabId = ((SelectedTab)msg.SelectedItems.First(c => c is SelectedTab)).TabId;
            }
        }

        /// <summary>
        /// Fired when the workspace changes.
        /// </summary>
        /// <param name="msg">The workspace change msg.</param>
        protected override void OnWorkspaceChanged(WorkspaceChangedMessage msg)
        {
            base.OnWorkspaceChanged(msg);

            switch (msg.Action)
            {
                // The history is cleared on open and close because it holds concepts from the
                // previous workspace.
                case WorkspaceChangeAction.Opened:
                case WorkspaceChangeAction.Closed:
                    conceptNavigator.Reset();
                    break;
            }
        }

        /// <summary>
        /// Assigning SelectedConcepts may feed back into selection handling; with empty history it
        /// assigns null.
        /// </summary>
        private void Back()
        {
            SelectedConcepts = conceptNavigator.Back();
        }

        private void Forward()
        {
            SelectedConcepts = conceptNavigator.Forward();
        }

        private enum LocalizationKeys
        {
            Title,
        }
    }
}
