/*
 * Exposes an AvalonEdit document to the completion logic by reporting the word before a given
 * offset and all text before that offset.
 */
using System;
using ICSharpCode.AvalonEdit.Document;

namespace GALDALOR.Commons.Scripting.AutoCompletion.Controls
{
    public class TextDocumentAdapter : ITextDocument
    {
        readonly TextDocument textDocument;

        public TextDocumentAdapter(TextDocument textDocument)
        {
            this.textDocument = textDocument;
        }

        /// <summary>
        /// Scans back from offset minus one over letters, digits and underscores. For foo.Bar at
        /// offset 7, the scan stops at the dot at index 3, giving the trigger word Bar and the text
        /// foo.Bar. At offset 0 both are empty. Always returns true.
        /// </summary>
        public bool TryGetCompletionContext(int offset, out CompletionContext completionContext)
        {
            var wordStart = offset - 1;
            var wordEnd = wordStart;
            while (wordStart >= 0)
            {
                var @char = textDocument.GetCharAt(wordStart);
                if (!Char.IsLetterOrDigit(@char) && @char != '_')
                    break;
                wordStart--;
            }
            var triggerWord = textDocument.GetText(wordStart + 1, wordEnd - wordStart);
            var text = textDocument.GetText(0, offset);
            completionContext = new CompletionContext(triggerWord, text);
            return true;
        }
    }
}
