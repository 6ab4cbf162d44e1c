/*
 * Code-behind for the command console view. It gives the view model a copy command over the output
 * editor, and it turns Up and Down in the input box into history navigation on the
 * CommandViewModel. It also keeps the output scrolled to the end. Up and Down only go to history
 * when the completion drop-down is closed and the caret is on the first or last line of the input.
 * Otherwise the editor handles the key.
 */
using OBBEBEX.Sigma.ApplicationCore;
using GALDALOR.Commons.Scripting.AutoCompletion.Controls;
using ICSharpCode.AvalonEdit;
using System;
using System.Windows;
using System.Windows.Input;
using UserControl = System.Windows.Controls.UserControl;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public partial class CommandView
    {
        public CommandView()
        {
            InitializeComponent();

            DataContextChanged += CommandViewDataContextChanged;
        }

        private void CommandViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is CommandViewModel vm)
            {
                // This runs on each DataContext change. The copy command can execute only while
                // the output editor has a non-empty selection.
                vm.CopySelectionCommand =
                    new PresentationCore.DelegateCommand(() => ScriptOutput.Copy(),
                        () => !ScriptOutput.TextArea.Selection.IsEmpty);
            }
        }

        private void CommandInputPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var vm = DataContext as CommandViewModel;
            if (vm == null)
                return;

            // if the contextual help pop-up is active, we should let the up/down go through to that instead.
            if (CommandInput.IsDropDown)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Up:
                    if (CanGoToPreviousCommand())
                    {
                        vm.SetHistoryItem(-1);
                        // Marking the event handled stops the editor from also moving the caret
                        // up.
                        e.Handled = true;
                    }
                    break;

                case Key.Down:
                    if (CanGoToNextCommand())
                    {
                        vm.SetHistoryItem(1);
                        e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns true when the caret is on the first line. Empty or whitespace text, or a caret
        /// at the very end of the text, also return true. Example: with text "a\r\nb" (length 4)
        /// and caret 3, the text before the caret is "a\r\n". It holds a newline, so this returns
        /// false and Up stays in the editor. With caret 4, the end check returns true.
        /// </summary>
        private bool CanGoToPreviousCommand()
        {
            var caretOffset = CommandInput.CaretOffset;

            if (string.IsNullOrWhiteSpace(CommandInput.Text) || caretOffset < 0 ||
                caretOffset > CommandInput.Text.Length - 1)
            {
                return true;
            }

            string textBeforeOffset = CommandInput.Text.Substring(0, caretOffset);

            return !textBeforeOffset.Contains(Environment.NewLine);
        }

        /// <summary>
        /// This is the same check for the last line. With text "a\r\nb" and caret 0, the text after
        /// the caret holds a newline, so Down stays in the editor.
        /// </summary>
        private bool CanGoToNextCommand()
        {
            var caretOffset = CommandInput.CaretOffset;

            if (string.IsNullOrWhiteSpace(CommandInput.Text) || caretOffset < 0 ||
                caretOffset > CommandInput.Text.Length - 1)
            {
                return true;
            }

            string textAfterOffset = CommandInput.Text.Substring(caretOffset);
            return !textAfterOffset.Contains(Environment.NewLine);
        }

        /// <summary>
        /// Scrolls so the newest output stays visible after every text change.
        /// </summary>
        private void ScriptOutputOnTextChanged(object sender, EventArgs args)
        {
            ScriptOutput.ScrollToEnd();
        }
    }
}
