/*
 * Connects a document to a provider: it finds the completion context at an offset and wraps the
 * provider's items together with that context in a CompletionResult.
 */
using System.Collections.Generic;

namespace GALDALOR.Commons.Scripting.AutoCompletion
{
    public class IntellisenseHelper
    {
        private readonly ITextDocument textDocument;
        private readonly IAutoCompletionProvider autoCompletionProvider;

        public IntellisenseHelper(ITextDocument textDocument, IAutoCompletionProvider autoCompletionProvider)
        {
            this.textDocument = textDocument;
            this.autoCompletionProvider = autoCompletionProvider;
        }

        public CompletionResult GetCompletionResult(int offSet)
        {
            CompletionContext completionContext;
            // Gives null when the document finds no context at the offset; a context with no
            // matches still gives a result, one with no items.
            if (textDocument.TryGetCompletionContext(offSet, out completionContext))
            {
                IEnumerable<CompletionItem> completionData = autoCompletionProvider.GetCompletionAlternatives(completionContext);
                var completionResult = new CompletionResult(completionContext, completionData);
                return completionResult;
            }
            return null;
        }
    }
}
