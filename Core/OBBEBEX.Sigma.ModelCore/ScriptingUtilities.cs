// Which objects a script refers to by variable name, and binding those names; used by the undo
// actions, the relational lists and the concepts.
using GALDALOR.Commons.ModelCore;

namespace OBBEBEX.Sigma.ModelCore
{
    public static class ScriptingUtilities
    {
        /// <summary>The scriptable objects among the given ones, keyed by their variable names.</summary>
        public static Dictionary<string, object> GetReferenceNames(params object[] objects)
        {
            var names = new Dictionary<string, object>();
            foreach (var scriptable in objects.OfType<IScriptableObject>())
            {
                var name = scriptable.GetVariableName();
                if (!string.IsNullOrWhiteSpace(name))
                {
                    names[name] = scriptable;
                }
            }

            return names;
        }
    }

    public static class ScriptingExtensions
    {
        /// <summary>The references whose names are not already bound to the same object.</summary>
        public static Dictionary<string, object> RemoveReferencesInContext(this IScriptingService scriptingService, Dictionary<string, object> references) =>
            references
                .Where(r => !scriptingService.HasVariable(r.Key) || !ReferenceEquals(scriptingService.GetValue(r.Key), r.Value))
                .ToDictionary(r => r.Key, r => r.Value);

        /// <summary>Binds each name to its object (a null object unbinds); returns the previous bindings.</summary>
        public static Dictionary<string, object> BindVariables(this IScriptingService scriptingService, Dictionary<string, object> bindings)
        {
            var previous = new Dictionary<string, object>();
            if (bindings == null)
            {
                return previous;
            }

            foreach (var (name, value) in bindings)
            {
                previous[name] = scriptingService.HasVariable(name) ? scriptingService.GetValue(name) : null;
                if (value == null)
                {
                    scriptingService.UnbindVariable(name);
                }
                else
                {
                    scriptingService.BindVariable(name, value);
                }
            }

            return previous;
        }
    }
}
