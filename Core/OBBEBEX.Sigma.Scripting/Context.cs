/*
 * Holds the state a script runs against: bound variable values, declared variable types, using
 * namespaces and a Scope that carries the type resolver and type converter provider. GetValue and
 * TryGetValue evaluate stored expressions and script elements against this context on every read.
 * BindVariable and SetValueIfDefined write values and raise the before and after assignment
 * handlers around each write. Handlers live in a separate IContextCallback store, and the getters
 * hand them out only while CallbacksActivated is true, so the flag turns all notification on or
 * off without losing registered handlers.
 */
using OBBEBEX.Sigma.Scripting.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBBEBEX.Sigma.Scripting
{
    /// <summary>
    /// Implements IContextCallback itself by wrapping the store in _callbacks, so callers see one
    /// object for variables and notifications.
    /// </summary>
    public class Context : IContext, IDeclaredVariableContext, IContextCallback
    {
        /// <summary>
        /// Plain holder for the handler delegates with no logic of its own; Context's getters
        /// consult Context.CallbacksActivated, not this class's flag.
        /// </summary>
        public class Callbacks : IContextCallback
        {
            #region Callbacks
            public bool CallbacksActivated
            {
                get;
                set;
            }
            public NewInstanceCreated OnNewInstanceCreated
            {
                get;
                set;
            }

            public BeforeArrayElementAssigned BeforeArrayElementAssigned
            {
                get;
                set;
            }
            public OnArrayElementAssigned OnArrayElementAssigned
            {
                get;
                set;
            }

            public BeforeVariableAssigned BeforeVariableAssign
            {
                get;
                set;
            }
            public VariableAssigned OnVariableAssigned
            {
                get;
                set;
            }
            public BeforeInstancePropertyChanged BeforeInstancePropertyChanged
            {
                get;
                set;
            }
            public InstancePropertyChanged OnInstancePropertyChanged
            {
                get;
                set;
            }
            public BeforeStaticPropertyChanged BeforeStaticPropertyChanged
            {
                get;
                set;
            }
            public StaticPropertyChanged OnStaticPropertyChanged
            {
                get;
                set;
            }
            public BeforeInstanceMethodExecute BeforeInstanceMethodInvoke
            {
                get;
                set;
            }
            public InstanceMethodExecuted OnInstanceMethodExecuted
            {
                get;
                set;
            }
            public BeforeStaticMethodExecute BeforeStaticMethodInvoke
            {
                get;
                set;
            }
            public StaticMethodExecuted OnStaticMethodExecuted
            {
                get;
                set;
            }
            public BeforeStatementExecute BeforeStatementExecute
            {
                get;
                set;
            }
            public OnStatementExecuted OnStatementExecuted
            {
                get;
                set;
            }
            #endregion Callbacks
        }

        #region private members
        /// <summary>
        /// Bound values by name; an entry can be present with a null value, which HasVariable and
        /// TryGetValue tell apart from an absent name.
        /// </summary>
        Dictionary<string, object> _variables;
        /// <summary>
        /// Declared variable types, kept independently of _variables: binding or rebinding a value
        /// leaves these untouched.
        /// </summary>
        Dictionary<string, Vardec> _variableDeclarations;
        /// <summary>
        /// Namespaces exposed through UsingNamespaces and copied by New; a separate list from the
        /// Scope's own namespace list.
        /// </summary>
        IList<string> _usingNamespacesList;

        /// <summary>
        /// Owns the TypeResolver and TypeConverterProvider that the forwarding properties below
        /// read and write.
        /// </summary>
        Scope _scope;

        #region Callbacks
        /// <summary>
        /// Every handler setter writes here and every gated getter reads from here;
        /// ContextCallbacks can swap it for another store.
        /// </summary>
        IContextCallback _callbacks;
        #endregion Callbacks

        #endregion private members

        #region constructor
        /// <summary>
        /// Starts with no variables, declarations or namespaces and with notifications switched
        /// off.
        /// </summary>
        public Context()
        {
            _variables = new Dictionary<string, object>();
            _variableDeclarations = new Dictionary<string, Vardec>();
            _usingNamespacesList = new List<string>();
            _scope = new Scope();

            CallbacksActivated = false;
            _callbacks = new Callbacks();
        }

        public Context(IEnumerable<string> usingNamespaces)
        {
            _variables = new Dictionary<string, object>();
            _variableDeclarations = new Dictionary<string, Vardec>();
            // The namespaces go into two lists, the context's own copy and the Scope's list, so
            // both start with the same names.
            _usingNamespacesList = new List<string>(usingNamespaces);
            _scope = new Scope();
            _scope.UsingNamespaces.AddRange(usingNamespaces);


            CallbacksActivated = false;
            _callbacks = new Callbacks();
        }
        #endregion constructor

        #region IContext

        /// <summary>
        /// Gets or sets the TypeResolver of the scope
        /// </summary>
        public TypeResolver TypeResolver
        {
            // Forwarded to the Scope, so a context made by New does not carry the resolver set
            // here.
            get { return _scope.TypeResolver; }
            set { _scope.TypeResolver = value; }
        }

        /// <summary>
        /// Gets or sets the ITypeConverterProvider of the scope
        /// </summary>
        public ITypeConverterProvider TypeConverterProvider
        {
            get { return _scope.TypeConverterProvider; }
            set { _scope.TypeConverterProvider = value; }
        }

        /// <summary>
        /// Lets code in the same assembly replace the handler store; handlers set on the old store
        /// are not carried over, and the activation flag stays on the Context.
        /// </summary>
        internal IContextCallback ContextCallbacks
        {
            get
            {
                return _callbacks;
            }
            set
            {
                _callbacks = value;
            }
        }

        /// <summary>
        /// Gets the value of the given variable name from the context
        /// In the event the variable exists in the context and is an IExpression
        /// then the expression is evaluated and the result is returned
        /// </summary>
        /// <param name="varName"></param>
        /// <returns></returns>
        public virtual object GetValue(string varName)
        {
            // A missing name and a name bound to null both give null here; use TryGetValue when
            // the difference matters.
            object value = _variables.ContainsKey(varName) ? _variables[varName] : null;

            // The stored expression is evaluated on each read and the result is not written back,
            // so a variable holding an IExpression acts as a computed value that can change
            // between reads.
            if (value is IExpression)
            {
                value = ((IExpression)value).Evaluate(this);

            }
            else if (value is ScriptElement)
            {
                value = ((ScriptElement)value).Evaluate(this, null);
            }

            return value;
        }

        public virtual bool TryGetValue(string varName, out object value)
        {
            // Follows the same evaluation rules as GetValue, but the return value reports whether
            // the name is bound, even when the bound value is null.
            bool foundVar = _variables.ContainsKey(varName);

            if (foundVar)
            {
                object variable = _variables[varName];

                if (variable is IExpression)
                {
                    value = ((IExpression)variable).Evaluate(this);
                }
                else if (variable is ScriptElement)
                {
                    value = ((ScriptElement)variable).Evaluate(this, null);
                }
                else
                {
                    value = variable;
                }
            }
            else
            {
                value = null;
            }

            return foundVar;
        }

        public virtual bool HasVariable(string varName)
        {
            // Looks only at bound values: a name that is declared but never bound gives false.
            return _variables.ContainsKey(varName);
        }

        /// <summary>
        /// Returns the live dictionary, so callers can add or remove declarations without going
        /// through DeclareVariable.
        /// </summary>
        public IDictionary<string, Vardec> VariableDeclarations
        {
            get { return _variableDeclarations; }
        }

        public IDictionary<string, Object> Variables
        {
            get { return _variables; }
        }

        public IEnumerable<string> VariableNames
        {
            get
            {
                // Only a context implementing IContextDerivation chains to its outer context; a
                // plain Context lists its own names.
                if(this is IContextDerivation)
                {
                    var derivedContext = this as IContextDerivation;

                    if(derivedContext.OuterContext == null)
                    {
                        return _variables.Keys;
                    }
                    else
                    {
                        // Union walks the outer chain recursively and drops duplicates, so a name
                        // bound both here and in an outer context appears once; the result is
                        // built lazily when enumerated.
                        return _variables.Keys.Union(derivedContext.OuterContext.VariableNames);
                    }
                }
                else
                {
                    return _variables.Keys;
                }
            }
        }

        public void DeclareVariable(string variableName, string typeName)
        {
            // Adds a new declaration, or on a repeated name changes the type of the existing
            // Vardec in place, so other holders of that object see the new type.
            if (!_variableDeclarations.ContainsKey(variableName))
            {
                var vardec = new Vardec(variableName, typeName);
                _variableDeclarations.Add(variableName, vardec);
            }
            else
            {
                _variableDeclarations[variableName].VarTypeName = typeName;
            }
        }

        public void DeclareVariable(Vardec var)
        {
            if (!_variableDeclarations.ContainsKey(var.VarName))
            {
                _variableDeclarations.Add(var.VarName, var);
            }
            else
            {
                // Unlike the string overload, a repeated name replaces the stored Vardec object
                // rather than editing it.
                _variableDeclarations[var.VarName] = var;
            }
        }

        public virtual void BindVariable(string variableName, Object value)
        {
            // prevent throwing an exception on Add if the variable already exists
            // overwrite the contents with the new value instead
            object oldValue = (OnVariableAssigned != null || BeforeVariableAssign != null) && _variables.ContainsKey(variableName)
                ? _variables[variableName]
                : null;

            // oldValue was read only when a handler is reachable; with callbacks deactivated both
            // getters return null, so no handler runs and oldValue stays null. A first-time bind
            // also reports a null old value. If the before handler throws, the variable keeps its
            // old value.
            if (BeforeVariableAssign != null)
            {
                BeforeVariableAssign(variableName, oldValue, value);
            }

            // Removing first keeps Add from throwing on an existing name. The variable's
            // declaration is kept, so a rebind keeps its declared type.
            _variables.Remove(variableName);

            _variables.Add(variableName, value);

            if (OnVariableAssigned != null)
            {
                // The after handler runs only once the new value is stored, so it can read the
                // variable back and see the new value.
                OnVariableAssigned(variableName, oldValue, value);
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the name is not bound. Like BindVariable, it
        /// keeps the declaration.
        /// </summary>
        public virtual bool SetValueIfDefined(string varName, Object value)
        {
            if (_variables.ContainsKey(varName))
            {
                object oldValue = OnVariableAssigned != null || BeforeVariableAssign != null
                    ? _variables[varName]
                    : null;

                if (BeforeVariableAssign != null)
                {
                    BeforeVariableAssign(varName, oldValue, value);
                }

                // Plain indexer assignment replaces the value, since the key is known to exist
                // here.
                _variables[varName] = value;

                if (OnVariableAssigned != null)
                {
                    OnVariableAssigned(varName, oldValue, value);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the declaration only; a bound value of the same name stays readable through
        /// GetValue.
        /// </summary>
        public void UnbindVariableDeclaration(string varName)
        {
            if (_variableDeclarations.ContainsKey(varName))
            {
                _variableDeclarations.Remove(varName);
            }
            
        }

        public void UnbindVariable(string varName)
        {
            if (_variables.ContainsKey(varName))
            {
                _variables.Remove(varName);
            }

            // Removes both the value and the declaration, so a later BindVariable of the name
            // starts without a declared type.
            UnbindVariableDeclaration(varName);
        }

        public IList<string> UsingNamespaces
        {
            get
            {
                return _usingNamespacesList;
            }
            // Replaces the list object itself; later AddNamespace calls go to the new list, and
            // the Scope's namespaces are not changed.
            set
            {
                _usingNamespacesList = value;
            }
        }

        /// <summary>
        /// Ignores a namespace already in the list, so repeated adds keep one entry; only the
        /// context's list grows, not the Scope's.
        /// </summary>
        public void AddNamespace(string ns)
        {
            if (!_usingNamespacesList.Contains(ns))
            {
                _usingNamespacesList.Add(ns);
            }
        }

        /// <summary>
        /// Makes a fresh Context carrying only the namespace names, copied into a new list.
        /// Variables, declarations, handlers, the resolver and the converter provider are not
        /// carried over, and notifications start off.
        /// </summary>
        public virtual IContext New()
        {
            return new Context(_usingNamespacesList);
        }

        public IScope Scope
        {
            get { return _scope; }
        }

        #endregion IContext

        #region IContextCallback
        /// <summary>
        /// Master switch for notification: while false every handler getter below returns null, so
        /// callers that test for null skip the call, yet setters still store handlers for when it
        /// is switched on.
        /// </summary>
        public bool CallbacksActivated
        {
            get;
            set;
        }
        public NewInstanceCreated OnNewInstanceCreated
        {
            get
            {
                // Same gate as every handler below: the setter always stores into _callbacks, but
                // the getter hides the handler until CallbacksActivated is true.
                if (!CallbacksActivated)
                    return null;

                return _callbacks.OnNewInstanceCreated;
            }
            set { _callbacks.OnNewInstanceCreated = value; }
        }

        public BeforeArrayElementAssigned BeforeArrayElementAssigned
        {
            get
            {
                if (!CallbacksActivated)
                    return null;
                
                return _callbacks.BeforeArrayElementAssigned;
            }
            set { _callbacks.BeforeArrayElementAssigned = value; }
        }

        public OnArrayElementAssigned OnArrayElementAssigned
        {
            get
            {
                if (!CallbacksActivated)
                    return null;

                return _callbacks.OnArrayElementAssigned;
            }
            set { _callbacks.OnArrayElementAssigned = value; }
        }
        public BeforeVariableAssigned BeforeVariableAssign
        {
            get
            {
                if (!CallbacksActivated)
                    return null;

                return _callbacks.BeforeVariableAssign;
            }
            set { _callbacks.BeforeVariableAssign = value; }
        }

        public VariableAssigned OnVariableAssigned
        {
            get
            {
                if (!CallbacksActivated)
                    return null;

                return _callbacks.OnVariableAssigned;
            }
            set { _callbacks.OnVariableAssigned = value; }
        }

        public BeforeInstancePropertyChanged BeforeInstancePropertyChanged
        {
            get
            {
                if (!CallbacksActivated)
                    return null;

                return _callbacks.BeforeInstancePropertyChanged;
            }
            set { _callbacks.BeforeInstancePropertyChanged = value; }
        }

        public InstancePropertyChanged OnInstancePropertyChanged
        {
            get
            {
                if (!CallbacksActivated)
                    return null;

                return _callbacks.OnInstancePropertyChanged;
            }
            set { _callbacks.OnInstancePropertyChanged = value; }
        }

        public BeforeStaticPropertyChanged BeforeStaticPropertyChanged
        {
            get
            {
                if (!CallbacksActivated)
                    return null;

                return _callbacks.BeforeStaticPropertyChanged;
            }
            set { _callbacks.BeforeStaticPropertyChanged = value; }
        }

        public StaticPropertyChanged OnStaticPropertyChanged
        {
            get
            {
                if (!CallbacksActivated)
                    return null;

                return _callbacks.OnStaticPropertyChanged;
            }
            set { _callbacks.OnStaticPropertyChanged = value; }
        }
        public BeforeInstanceMethodExecute BeforeInstanceMethodInvoke
        {
            get
            {
                if (!CallbacksActivated)
                    return null;

                return _callbacks.BeforeInstanceMethodInvoke;
            }
            set { _callbacks.BeforeInstanceMethodInvoke = value; }
        }

        public InstanceMethodExecuted OnInstanceMethodExecuted
        {
            get
            {
                if (!CallbacksActivated)
                    return null;

                return _callbacks.OnInstanceMethodExecuted;
            }
            set { _callbacks.OnInstanceMethodExecuted = value; }
        }

        public BeforeStaticMethodExecute BeforeStaticMethodInvoke
        {
            get
            {
                if (!CallbacksActivated)
                    return null;

                return _callbacks.BeforeStaticMethodInvoke;
            }
            set { _callbacks.BeforeStaticMethodInvoke = value; }
        }

        public StaticMethodExecuted OnStaticMethodExecuted
        {
            get
            {
                if (!CallbacksActivated)
                    return null;

                return _callbacks.OnStaticMethodExecuted;
            }
            set { _callbacks.OnStaticMethodExecuted = value; }
        }

        public BeforeStatementExecute BeforeStatementExecute
        {
            get
            {
                if (!CallbacksActivated)
                    return null;

                return _callbacks.BeforeStatementExecute;
            }
            set { _callbacks.BeforeStatementExecute = value; }
        }

        public OnStatementExecuted OnStatementExecuted
        {
            get
            {
                if (!CallbacksActivated)
                    return null;

                return _callbacks.OnStatementExecuted;
            }
            set { _callbacks.OnStatementExecuted = value; }
        }
        #endregion IContextCallback
    }
}
