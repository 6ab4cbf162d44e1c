/*
 * View model for the command console. It runs scripts through the inherited ExecuteScriptViewModel
 * logic and shows the journal service's text as Journal. Comment lines and error messages passed
 * to HandleComments are appended to that journal. Each JournalChangedMessage triggers a debouncer
 * whose action raises PropertyChanged for Journal at background dispatcher priority. The view
 * assigns CopySelectionCommand when this object becomes its DataContext.
 */
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using OBBEBEX.Sigma.ApplicationCore;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using System;
using System.Windows.Input;
using System.Windows.Threading;
using IAutoCompletionProvider = GALDALOR.Commons.Scripting.AutoCompletion.IAutoCompletionProvider;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public class CommandViewModel : ExecuteScriptViewModel
    {
        private readonly IJournalService journalService;
        private readonly Debouncer journalChangedDebouncer;

        public CommandViewModel(ILocalizationService localizationService, IWorkspaceService workspaceService,
            IScriptingService scriptingService, IEventAggregator eventAggregator,
            IPresentationPreferences presentationPreferences, IOutputService outputService,
            IJournalService journalService, IAutoCompletionProvider autoCompletionProvider,
            IExceptionService exceptionService, ITelemetryLogger telemetryLogger)
            : base(
                localizationService, workspaceService, scriptingService, eventAggregator, outputService,
                presentationPreferences, exceptionService, telemetryLogger)
        {
            this.journalService = journalService;
            AutoCompletionProvider = autoCompletionProvider;
            Title = this.GetLocalizedString(LocalizationKeys.Title);

            // The numeric arguments are handed to Debouncer as given. In the shown code, this
            // action is the only place that raises change notifications for Journal.
            journalChangedDebouncer = new Debouncer(() => RaisePropertyChanged(nameof(Journal)), 200, 1000, 0, null,
                DispatcherPriority.Background);

            eventAggregator?.Subscribe<JournalChangedMessage>(msg => journalChangedDebouncer.Trigger());
        }

        /// <summary>
        /// Journal is read-only in effect: the getter reads the journal service, and the setter
        /// discards the value.
        /// </summary>
        public string Journal
        {
            get => journalService.Journal;
            set
            {
                /* nothing to do here.. */
            }
        }

        public IAutoCompletionProvider AutoCompletionProvider { get; private set; }

        public ICommand CopySelectionCommand
        {
            get;
            set;
        }

        protected override bool CanClear()
        {
            // Clearing is offered only while the journal has text. Journal must not be null here,
            // or Length throws.
            return Journal.Length > 0;
        }

        protected override void Clear()
        {
            journalService.Clear();
            // Raising CanExecuteChanged makes bound controls re-evaluate CanClear against the
            // cleared journal.
            ClearCommand.RaiseCanExecuteChanged();
        }

        protected override void HandleComments(string comments)
        {
            journalService.AppendComment(comments);
        }

        private enum LocalizationKeys
        {
            Title,
        }
    }
}
