/*
 * Turns a typed script fragment into completion items: it checks the fragment ends in member
 * access, runs the registered rewrite functions over it, asks the helper created by Initialize for
 * symbols, and maps each symbol to a CompletionItem. Initialize must run before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using OBBEBEX.Sigma.Scripting;
using OBBEBEX.Sigma.Scripting.Autocompletion;

namespace GALDALOR.Commons.Scripting.AutoCompletion
{
    public class AutoCompletionProvider : IAutoCompletionProvider
    {
        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Applied in the order added, each one receiving the previous one's output.
        /// </summary>
        private readonly List<Func<string, string>> triggerContextProcessors = new List<Func<string, string>>();
        private IContext scriptingContext;
        private IAutoComplete helper;

        public void AddTriggerContextProcessor(Func<string, string> processor)
        {
            // Delegate equality decides duplicates, so the same method on the same target is
            // registered once.
            if (!triggerContextProcessors.Contains(processor))
            {
                triggerContextProcessors.Add(processor);
            }
        }

        public IEnumerable<CompletionItem> GetCompletionAlternatives(CompletionContext completionContext)
        {
            if (!IsInitialized)
            {
                throw new Exception("Instance hasn't been initialized.");
            }

            // Only text ending in word characters, a dot and optional word characters qualifies:
            // "obj.Na" and "obj." pass, while "obj" gives no items.
            if (completionContext.TriggerContext.Length <= 1 || !Regex.IsMatch(completionContext.TriggerContext, @"\w+\.\w*$"))
            {
                return Enumerable.Empty<CompletionItem>();
            }

            IEnumerable<ISymbol> completionAlternatives;
            try
            {
                // With p1 then p2 registered, the helper gets p2(p1(trigger)); with none, it gets
                // the raw trigger.
                var processedTrigger = triggerContextProcessors.Aggregate(completionContext.TriggerContext,
                    (current, processor) => processor(current));
                completionAlternatives = helper.GetCompletionAlternatives(processedTrigger);
            }
            catch
            {
                // Any exception from a processor or the helper yields no items instead of
                // propagating.
                completionAlternatives = new List<ISymbol>();
            }
            // ToList maps the symbols here, outside the try, so a failed type parse throws to the
            // caller.
            return completionAlternatives.Select(symbol => new CompletionItem {Text = symbol.Id, Description = symbol.Id, Type = ParseSymbolType(symbol.Type)}).ToList() ;
        }

        public void Initialize(IContext context, IEnumerable<string> namespaces = null, IEnumerable<Type> globalTypes = null, IEnumerable<object> globalObjects = null, IEnumerable<Type> knownTypes = null)
        {
            scriptingContext = context;
            helper = new AutocompletionHelper(scriptingContext, namespaces, globalTypes, globalObjects, knownTypes);
            IsInitialized = true;
        }

        public void RemoveTriggerContextProcessor(Func<string, string> processor)
        {
            if (triggerContextProcessors.Contains(processor))
            {
                triggerContextProcessors.Remove(processor);
            }
        }
        
        private CompletionItemType ParseSymbolType(SymbolType symbolType)
        {
            // Matches by name, ignoring case, so the two enums need matching member names, not
            // matching numbers.
            return (CompletionItemType)Enum.Parse(typeof(CompletionItemType), symbolType.ToString(), true);
        }
    }

    public class CompletionContext
    {
        public CompletionContext(string triggerWord, string triggerContext)
        {
            TriggerWord = triggerWord;
            TriggerContext = triggerContext;
        }

        public string TriggerContext { get; private set; }

        public string TriggerWord { get; private set; }
    }
}
