/*
 * An AvalonEdit editor that opens a completion popup after typed characters, filled from an
 * optional provider. It also has its own read-only flag, which also changes the undo limit. Typing
 * passes first through TextEntering, which may commit the selected entry and then closes any open
 * popup. TextEntered then asks the provider again at the caret and opens a new popup when items
 * come back. The completionWindow field is the shared state: it is set while a popup is open and
 * cleared when it closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;

namespace GALDALOR.Commons.Scripting.AutoCompletion.Controls
{
    public class CodeTextBox : TextEditor
    {
        public static readonly DependencyProperty AutoCompletionProviderProperty =
            DependencyProperty.Register(
                "AutoCompletionProvider",
                typeof(IAutoCompletionProvider),
                typeof(CodeTextBox),
                new PropertyMetadata(null));

        /// <summary>
        /// Declared on this class and hiding the editor's own flag. Its change callback sets the
        /// undo limit and then copies the value to the base property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(
                "IsReadOnly",
                typeof(bool),
                typeof(CodeTextBox),
                new PropertyMetadata(false, OnIsReadOnlyChanged));

        private CompletionWindow completionWindow;

        public CodeTextBox()
        {
            // Attach event handlers.
            TextArea.TextEntered += TextAreaTextEntered;
            TextArea.TextEntering += TextAreaTextEntering;
        }

        public IAutoCompletionProvider AutoCompletionProvider
        {
            get { return (IAutoCompletionProvider)GetValue(AutoCompletionProviderProperty); }
            set { SetValue(AutoCompletionProviderProperty, value); }
        }
        public bool IsDropDown
        {
            get { return completionWindow != null; }
        }
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Lifts the base read-only flag for this one replacement only, then restores the previous
        /// value, so code can change text the user may not edit. A null text deletes the selection.
        /// </summary>
        public void ReplaceSelectionWithText(string newText)
        {
            bool globalEditable = base.IsReadOnly;
            base.IsReadOnly = false;
            TextArea.Selection.ReplaceSelectionWithText(newText ?? string.Empty);
            base.IsReadOnly = globalEditable;
        }

        /// <summary>
        /// Returns null when no provider is set. Otherwise it builds a fresh adapter over the
        /// current document on each call and asks for completions at the caret offset.
        /// </summary>
        protected virtual CompletionResult GetCompletionResult()
        {
            if (AutoCompletionProvider != null)
                return new IntellisenseHelper(new TextDocumentAdapter(Document), AutoCompletionProvider).GetCompletionResult(CaretOffset);
            return null;
        }

        /// <summary>
        /// Read-only sets the undo size limit to zero and editable raises it to int.MaxValue,
        /// before the base flag is updated.
        /// </summary>
        static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var codeTextBox = d as CodeTextBox;
            if (codeTextBox != null)
            {
                if (codeTextBox.IsReadOnly)
                    codeTextBox.DisableUndo();
                else
                    codeTextBox.EnableUndo();
                ((TextEditor)codeTextBox).IsReadOnly = codeTextBox.IsReadOnly;
            }
        }
        void DisableUndo()
        {
            Document.UndoStack.SizeLimit = 0;
        }
        void EnableUndo()
        {
            Document.UndoStack.SizeLimit = int.MaxValue;
        }
        /// <summary>
        /// Runs after a character is inserted. Provider exceptions are swallowed and treated like a
        /// null result, so completion errors never stop typing.
        /// </summary>
        void TextAreaTextEntered(object sender, TextCompositionEventArgs e)
        {
            if (completionWindow == null)
            {
                CompletionResult completionResult = null;
                try
                {
                    completionResult = GetCompletionResult();
                }
                catch (Exception)
                {
                }
                if (completionResult == null)
                    return;
                if (completionResult.CompletionItems.Any())
                {
                    completionWindow = new CompletionWindow(TextArea);
                    completionWindow.SizeToContent = SizeToContent.WidthAndHeight;
                    completionWindow.CloseWhenCaretAtBeginning = true;
                    // The window starts at the caret, so moving the start back by the trigger
                    // word's length makes a chosen item replace the partial word. With the caret
                    // at 10 after typing Con, the start becomes 7, and Console replaces offsets 7
                    // to 10.
                    completionWindow.StartOffset = completionWindow.StartOffset - completionResult.CompletionContext.TriggerWord.Length;
                    IList<ICompletionData> data = completionWindow.CompletionList.CompletionData;
                    // Items are listed in alphabetical order of their text.
                    foreach (var item in completionResult.CompletionItems.OrderBy(item => item.Text))
                        data.Add(CompletionDataHelper.CreateCompletionData(item));
                    // With an empty trigger word, such as right after a dot, no item is
                    // preselected.
                    if (completionResult.CompletionContext.TriggerWord.Length > 0)
                        completionWindow.CompletionList.SelectItem(completionResult.CompletionContext.TriggerWord);
                    completionWindow.Show();
                    // Clearing the field on close turns IsDropDown false and lets the next
                    // keystroke open a new popup.
                    completionWindow.Closed += (o, args) => completionWindow = null;
                }
            }
        }
        /// <summary>
        /// Runs before a character is inserted. A character that is not a letter or digit, such as
        /// a dot, space or parenthesis, first commits the selected item. The popup is then closed
        /// for every character, so TextEntered can build a new one from the updated trigger word.
        /// </summary>
        void TextAreaTextEntering(object sender, TextCompositionEventArgs e)
        {
            if (e.Text.Length > 0 && completionWindow != null && !Char.IsLetterOrDigit(e.Text[0]))
                completionWindow.CompletionList.RequestInsertion(e);
            if (completionWindow != null)
                completionWindow.Close();
        }
    }
}
