/*
 * Contract for a completion source: Initialize prepares it with a context and optional namespaces,
 * types and objects, processors rewrite the trigger text, and lookups return items.
 */
using System;
using System.Collections.Generic;
using OBBEBEX.Sigma.Scripting;
using OBBEBEX.Sigma.Scripting.Autocompletion;

namespace GALDALOR.Commons.Scripting.AutoCompletion
{
    public interface IAutoCompletionProvider
    {
        IEnumerable<CompletionItem> GetCompletionAlternatives(CompletionContext completionContext);

        void AddTriggerContextProcessor(Func<string, string> processor);

        void RemoveTriggerContextProcessor(Func<string, string> processor);
        void Initialize(IContext context, IEnumerable<string> namespaces = null, IEnumerable<Type> globalTypes = null, IEnumerable<object> globalObjects = null, IEnumerable<Type> knownTypes = null);
    }
}
