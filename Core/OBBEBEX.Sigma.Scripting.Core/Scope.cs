/*
 * Holds what script binding needs to know: using namespaces, global types, declared and typed
 * variables, fields, parameters, and the host's type and quantity services. TryBindType looks in
 * the global types first, then falls back to a type resolver over the using namespaces.
 * TryBindGenericType builds the arity name and closes the definition it finds. The file also has
 * the parameter record, a variable-to-type table, the quantity arithmetic contract, a text builder
 * for writing scripts back, and error logging through Trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace OBBEBEX.Sigma.Scripting.Core
{
    public class Scope : IScope
    {
        /// <summary>
        /// Every collection starts empty, so lookups on a new scope find nothing instead of
        /// failing, while the resolver and providers stay null until they are assigned.
        /// </summary>
        public Scope()
        {
            UsingNamespaces = new List<string>();
            GlobalTypes = new List<Type>();
            VariableDeclarations = new Dictionary<string, Vardec>();
            TypedVariableList = new VarTable();
            TypedFieldsList = new SortedList();
            Parameters = new List<Parameter>();
        }

        /// <summary>
        /// The setters are private, so callers fill these collections but cannot replace them.
        /// </summary>
        public List<string> UsingNamespaces { get; private set; }
        public TypeResolver TypeResolver { get; set; }
        public ITypeConverterProvider TypeConverterProvider { get; set; }
        public ITypeSystem TypeSystemHost { get; set; }
        public IScriptableQuantityProvider QuantityProvider { get; set; }
        public IList<Type> GlobalTypes { get; private set; }
        public IDictionary<string, Vardec> VariableDeclarations { get; private set; }
        public VarTable TypedVariableList { get; private set; }
        public SortedList TypedFieldsList { get; private set; }
        public IList<Parameter> Parameters { get; private set; }

        public bool HasParameter(string name) => IndexOfParameter(name) >= 0;

        /// <summary>
        /// A linear search by exact, case-sensitive name that returns the first match, so with
        /// duplicate names the earlier parameter wins; the result is -1 when none matches.
        /// </summary>
        public int IndexOfParameter(string name)
        {
            for (int i = 0; i < Parameters.Count; i++)
                if (Parameters[i].ParamName == name)
                    return i;
            return -1;
        }

        /// <summary>
        /// A global type by its name first, then the resolver over the using namespaces (a full
        /// name binds without them); null when nothing binds.
        /// </summary>
        public Type TryBindType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return null;
            // A global type matches by its short or full name, and the first one in list order
            // wins when two share a short name.
            var global = GlobalTypes.FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
            if (global != null)
                return global;
            // Without its own resolver, the scope uses the shared TypeResolver.Current, creating
            // and storing one the first time, so later scopes without a resolver share that
            // instance.
            var resolver = TypeResolver ?? TypeResolver.Current ?? (TypeResolver.Current = new TypeResolver());
            return resolver.BindTypeFromTypeCache(UsingNamespaces, typeName);
        }

        /// <summary>
        /// A null scope gives null instead of throwing.
        /// </summary>
        public static Type TryBindType(IScope scope, string typeName) => scope?.TryBindType(typeName);

        /// <summary>Binds "List" with type arguments to the generic type List`1 closed over them.</summary>
        public static Type TryBindGenericType(IScope scope, string typeName, Type[] typeArguments)
        {
            // For example, "List" with one type argument is looked up as "List`1" and then closed,
            // giving List<int> for int. MakeGenericType throws if the bound type is not generic or
            // an argument breaks a constraint.
            var definition = TryBindType(scope, typeName + "`" + typeArguments.Length);
            return definition == null ? null : definition.MakeGenericType(typeArguments);
        }
    }

    /// <summary>A parameter of the code being bound.</summary>
    public class Parameter
    {
        public Parameter(string paramName, Type paramType, ParameterAttributes paramAttributes)
        {
            ParamName = paramName;
            ParamType = paramType;
            ParamAttributes = paramAttributes;
        }

        public string ParamName { get; }
        public Type ParamType { get; }
        public ParameterAttributes ParamAttributes { get; }
    }

    /// <summary>Local variables with their types.</summary>
    public class VarTable : Dictionary<string, Type>
    {
        public bool HasVariable(string name) => ContainsKey(name);
        /// <summary>
        /// An unknown name gives null rather than throwing.
        /// </summary>
        public Type TypeOfVariable(string name) => TryGetValue(name, out var t) ? t : null;
    }

    /// <summary>Unit arithmetic for numbers with units in scripts; the host supplies it.</summary>
    public interface IScriptableQuantityProvider
    {
        /// <summary>
        /// Quantities and units pass as object, so their representation is left to the host that
        /// implements this.
        /// </summary>
        object FindUnit(string unit);
        object Scale(object q, double f);
        object Multiply(object q1, object q2);
        object Divide(object q1, object q2);
        object Pow(object q, int n);
    }

    /// <summary>Collects script text written back from a parsed script.</summary>
    public class ScriptBuilder
    {
        private readonly StringBuilder _builder = new StringBuilder();

        public ScriptBuilder Append(string text)
        {
            _builder.Append(text);
            return this;
        }

        public ScriptBuilder AppendLine(string text)
        {
            // Lines always end in '\n' rather than the platform newline, so the script text is the
            // same on every platform.
            _builder.Append(text).Append('\n');
            return this;
        }

        public ScriptBuilder NewLine()
        {
            _builder.Append('\n');
            return this;
        }

        public override string ToString() => _builder.ToString();
    }

    public static class LogUtility
    {
        public static void Error(string message, Exception exception = null)
        {
            // The exception is appended through its ToString, which includes its type, message and
            // stack trace.
            Trace.TraceError(exception == null ? message : message + ": " + exception);
        }
    }
}
