/*
 * Shared base for console-like tool views that run typed script text. Execute echoes the command
 * and lets PreExecute answer question-style input. It then splits leading // lines off as comments
 * for HandleComments and runs the rest through the workspace service with undo support. Each
 * command that completes is stored in a history list that SetHistoryItem walks. Subclasses decide
 * what CanClear, Clear and HandleComments do.
 */
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using OBBEBEX.Sigma.ApplicationCore;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public abstract class ExecuteScriptViewModel : ToolViewModel
    {
        private readonly IPresentationPreferences presentationPreferences;
        private readonly IScriptingService scriptingService;
        private readonly IWorkspaceService workspaceService;
        private readonly IOutputService outputService;

        private string currentCommand;
        /// <summary>
        /// Position in history for Up and Down. A value of -1 means the next SetHistoryItem call
        /// starts from the newest entry. The field starts at 0 until the first command is stored.
        /// </summary>
        private int currentHistoryIndex;
        private readonly List<string> history;
        private readonly IExceptionService exceptionService;
        private readonly ITelemetryLogger telemetryLogger;
        /// <summary>
        /// This field is static, so the question limit in PreExecute counts across all instances
        /// and is never reset.
        /// </summary>
        private static int questionCount;

        protected ExecuteScriptViewModel(ILocalizationService localizationService, IWorkspaceService workspaceService,
            IScriptingService scriptingService, IEventAggregator eventAggregator, IOutputService outputService,
            IPresentationPreferences presentationPreferences, IExceptionService exceptionService,
            ITelemetryLogger telemetryLogger)
            : base(localizationService)
        {
            this.presentationPreferences = presentationPreferences;
            this.workspaceService = workspaceService;
            this.scriptingService = scriptingService;
            this.outputService = outputService;
            this.exceptionService = exceptionService;
            this.telemetryLogger = telemetryLogger;

            // CurrentCommand's setter raises CanExecuteChanged, so ExecuteCommand's enabled state
            // follows the typed text.
            ExecuteCommand = new DelegateCommand(Execute, CanExecute);
            KeyCommand = new DelegateCommand<KeyEventArgs>(HandleKeyCommand);
            PreviewKeyCommand = new DelegateCommand<KeyEventArgs>(HandlePreviewKeyCommand);
            ClearCommand = new DelegateCommand(Clear, CanClear);

            eventAggregator?.Subscribe<PreferencesChangedMessage>(HandlePreferencesChanged);

            history = new List<string>();
        }

        public DelegateCommand ClearCommand { get; private set; }

        public string CurrentCommand
        {
            get => currentCommand;
            set
            {
                if (currentCommand != value)
                {
                    currentCommand = value;
                    RaisePropertyChanged(nameof(CurrentCommand));
                    ExecuteCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public DelegateCommand ExecuteCommand { get; private set; }

        public ICommand KeyCommand { get; private set; }

        public ICommand PreviewKeyCommand { get; private set; }

        public string FontFamily => presentationPreferences.OutputViewFontFamily;

        public double FontSize => presentationPreferences.OutputViewFontSize;

        public void Execute()
        {
            // Blank input and a missing scripting service both return here, before any echo,
            // telemetry event or history entry.
            if (string.IsNullOrWhiteSpace(CurrentCommand))
            {
                return;
            }

            if (scriptingService == null)
            {
                return;
            }

            bool scriptExecutionSucceded = false;
            using (var telemetryEvent = telemetryLogger.LogScriptExecutedTimedEvent(CurrentCommand.Length))
            {
                try
                {
                    // Output view activation is switched off for the run. The finally block
                    // switches it back on, even after an early return or an exception.
                    outputService.ActivateOutputView = false;
                    Console.Write($"> {CurrentCommand}");
                    Console.WriteLine();

                    // An answered question returns here. The finally block still runs: the event
                    // is tagged Failed, the input is cleared, and nothing is added to history.
                    if (PreExecute())
                        return;

                    string comments;
                    string userCommands;
                    SeparateOutTheCommentsAtTop(CurrentCommand, out comments, out userCommands);
                    if (!string.IsNullOrEmpty(comments))
                    {
                        HandleComments(comments);
                    }

                    if (!string.IsNullOrEmpty(userCommands))
                    {
                        using (new WaitCursorScope())
                        {
                            object result = workspaceService.ExecuteScript(userCommands, new ScriptExecutionOptions() {SupportUndo = true});
                            // Only a non-null result counts as success. A null result leaves the
                            // event tagged Failed even though nothing threw.
                            if (result != null)
                            {
                                if (!string.IsNullOrWhiteSpace(result.ToString()))
                                {
                                    this.TraceLine(result.ToString());
                                }

                                scriptExecutionSucceded = true;
                            }
                        }
                    }

                    // A command is stored only when execution returns without throwing, so
                    // commands that fail are not added to history.
                    AppendCommandHistory(CurrentCommand);
                }
                catch (Exception ex)
                {
                    // On failure, the command text and each message from ex.Flatten() are passed
                    // to HandleComments. The exception service receives the inner exception when
                    // there is one.
                    HandleComments(CurrentCommand);
                    exceptionService.Trace(ex.InnerException ?? ex);

                    foreach (var exception in ex.Flatten())
                    {
                        HandleComments(exception.Message);
                    }
                }
                finally
                {
                    telemetryEvent.AddProperties((TelemetryProperties.Result, scriptExecutionSucceded ? "Completed" : "Failed"));
                    outputService.ActivateOutputView = true;
                    // Clearing the input through the property raises change notifications and
                    // disables ExecuteCommand.
                    CurrentCommand = string.Empty;
                }
            }
        }

        /// <summary>
        /// Splits the text on "\r\n" and drops empty lines, then treats the leading lines that
        /// start with // as comments. Example: "// a\r\n// b\r\nx = 1" gives comments "// a\r\n//
        /// b\r\n" and commands "x = 1\r\n". If every line is a comment, the loop never breaks and
        /// the index stays 0, so all lines come back as commands.
        /// </summary>
        private void SeparateOutTheCommentsAtTop(string userInputCommands, out string commentLines,
            out string nonCommentLines)
        {
            List<string> allLines = userInputCommands.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();

            int nonCommentLineIndex = 0;
            for (int i=0; i<allLines.Count; i++)
            {
                if (allLines[i].StartsWith("//"))
                {
                    continue;
                }

                nonCommentLineIndex = i;
                break;
            }

            commentLines = string.Empty;
            for (int i = 0; i < nonCommentLineIndex; i++)
            {
                commentLines += allLines[i] + "\r\n";
            }

            nonCommentLines = string.Empty;
            for (int i = nonCommentLineIndex; i < allLines.Count; i++)
            {
                nonCommentLines += allLines[i] + "\r\n";
            }
        }

        /// <summary>
        /// Moves through history by delta and clamps the index to the list. Example with history a,
        /// b, c right after a run (index -1): Up gives c at 2, Up gives b at 1, Down gives c, and
        /// another Down clamps at 2. The first call after a run ignores delta, so Down also selects
        /// the newest entry. With an empty history the index ends at -1 and CurrentCommand stays
        /// unchanged.
        /// </summary>
        public void SetHistoryItem(int delta)
        {
            if (currentHistoryIndex == -1)
            {
                currentHistoryIndex = history.Count - 1;
            }
            else
            {
                currentHistoryIndex += delta;
            }

            if (currentHistoryIndex < 0)
            {
                currentHistoryIndex = 0;
            }

            if (currentHistoryIndex >= history.Count)
            {
                currentHistoryIndex = history.Count - 1;
            }

            if (currentHistoryIndex >= 0)
            {
                CurrentCommand = history[currentHistoryIndex];
            }
        }

        protected virtual void HandleComments(string comments)
        {
        }

        /// <summary>
        /// Moves through history on Up and Down without looking at caret position or an open
        /// drop-down.
        /// </summary>
        private void HandlePreviewKeyCommand(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    SetHistoryItem(-1);
                    e.Handled = true;
                    break;

                case Key.Down:
                    SetHistoryItem(1);
                    e.Handled = true;
                    break;
            }
        }

        private void HandleKeyCommand(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Execute();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns true when the input was answered here and must not run as a script. A command
        /// ending in '?' first adds one to the shared counter, and from the seventh such command on
        /// a fixed refusal is printed. Every pattern ends in \?$, so plain script text matches none
        /// of them. Example: "2+3?" can give "That's easy, 5!". Digits too large for int make
        /// int.Parse throw, and Execute's catch handles that.
        /// </summary>
        private bool PreExecute()
        {
            // we like to change the mood... ;)
            if (CurrentCommand.EndsWith("?"))
            {
                questionCount++;
                if (questionCount > 6)
                {
                    Console.WriteLine("That's it. No more questions, please.");
                    return true;
                }
            }

            var commands = new Dictionary<string, Func<Match, string>>()
            {
                [".*Elvis.*alive\\?$"] = m => "Yes, no doubt.",
                ["what.*meaning\\?$"] = m => "The meaning is 41.",
                ["(\\d+)\\+(\\d+).*\\?$"] = m =>
                    $"That's easy, {int.Parse(m.Groups[1].Value) + int.Parse(m.Groups[2].Value)}!",
                ["\\?$"] = m => "Sorry I don't know. Who knows?",
            };

            foreach (var command in commands)
            {
                var regexPattern = command.Key;
                var func = command.Value;
                var regexMatch = Regex.Match(CurrentCommand, regexPattern, RegexOptions.IgnoreCase);
                if (regexMatch.Success)
                {
                    Console.Write($"{func(regexMatch)}");
                    Console.WriteLine();
                    return true;
                }
            }

            return false;
        }

        private void AppendCommandHistory(string command)
        {
            history.Add(command);

            // Resetting to -1 makes the next Up or Down start from the newest entry.
            currentHistoryIndex = -1;
        }

        private bool CanExecute()
        {
            if (string.IsNullOrEmpty(CurrentCommand))
            {
                return false;
            }

            if (CurrentCommand.Trim().Length == 0)
            {
                return false;
            }

            return true;
        }

        protected abstract bool CanClear();

        protected abstract void Clear();

        private void HandlePreferencesChanged(PreferencesChangedMessage msg)
        {
            // Both font properties read the preferences directly, so raising their names is enough
            // to refresh the bindings.
            RaisePropertyChanged("FontFamily");
            RaisePropertyChanged("FontSize");
        }
    }
}
