/*
 * Pairs a completion context with the items found for it, exposing the items only for reading.
 */
using System.Collections.Generic;

namespace GALDALOR.Commons.Scripting.AutoCompletion
{
    public class CompletionResult
    {
        private readonly List<CompletionItem> completionItems = new List<CompletionItem>();

        public CompletionResult(CompletionContext completionContext, IEnumerable<CompletionItem> completionData)
        {
            CompletionContext = completionContext;
            // Copies the items when constructed, so later changes to the source sequence are not
            // seen; a null sequence throws.
            completionItems.AddRange(completionData);
        }

        public CompletionContext CompletionContext { get; private set; }

        public IEnumerable<CompletionItem> CompletionItems
        {
            get { return completionItems; }
        }
    }
}
