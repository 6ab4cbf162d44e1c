/*
 * Wraps a Python.NET module scope as a scripting context. Each read, bind, wrap, removal or
 * listing of variables takes the interpreter's global lock around its access to that one scope. A
 * scope passed to the constructor is adopted as it is, so a caller can share its own module with
 * this context. Otherwise a fresh scope is created. Dispose releases the scope under the lock and
 * then nulls the field.
 */
using OBBEBEX.Sigma.Scripting;
using Python.Runtime;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OBBEBEX.Sigma.ApplicationCore
{
    public class PythonScriptingContext : IContext, IDisposable
    {
        PyModule scope;

        /// <summary>
        /// A non-null pythonScope is adopted and the constructor returns without taking the lock.
        /// Dispose still disposes an adopted scope, so the caller's module ends together with this
        /// context.
        /// </summary>
        public PythonScriptingContext(PyModule pythonScope = default)
        {
            if (pythonScope != null)
            {
                scope = pythonScope;
                return;
            }
            using (Py.GIL())
            {
                scope = Py.CreateScope();
            }
        }

        public object GetValue(string varName)
        {
            // A missing name and a variable that holds Python None are not told apart here; both
            // come back as null when the conversion yields null.
            return TryGetValue(varName, out var value) ? value : null;
        }

        public bool TryGetValue(string varName, out object value)
        {
            using (Py.GIL())
            {
                // The lock is held only for the lookup. A name that is not in the scope gives
                // false.
                return scope.TryGet(varName, out value);
            }
        }

        public bool HasVariable(string varName)
        {
            // The fetched value is discarded. Only the presence of the name matters.
            return TryGetValue(varName, out var x);
        }

        public void BindVariable(string variableName, object value)
        {
            using (Py.GIL())
            {
                PyObject pythonValue = value.ToPython();
                scope.Set(variableName, pythonValue);
            }
        }

        public void BindWrappedVariable(string variableName, object value, string wrapperClassName)
        {
            using (Py.GIL())
            {
                // The wrapper class is looked up by name in this same scope, so the Python class
                // must already be defined here.
                var wrapperClass = scope.Get(wrapperClassName);
                if (wrapperClass == null)
                {
                    throw new InvalidOperationException($"Python wrapper class '{wrapperClassName}' not found in the current scope.");
                }

                var pythonValue = value.ToPython();

                // The converted value is passed as the single constructor argument. The wrapper
                // instance, not the raw value, is bound under variableName.
                var wrapped = wrapperClass.Invoke(pythonValue);
                scope.Set(variableName, wrapped);
            }
        }

        /// <summary>
        /// The value is bound whether or not the name existed; the result only reports the earlier
        /// state. Example: for an unknown name "x", HasVariable gives false, x is still bound, and
        /// false is returned.
        /// </summary>
        public bool SetValueIfDefined(string varName, object value)
        {
            var doesExist = HasVariable(varName);
            BindVariable(varName, value);
            return doesExist;
        }

        public void UnbindVariable(string varName)
        {
            using (Py.GIL())
            {
                var variables = scope.Variables();
                // Deletes from the module's globals dictionary. As with Python's del, a name that
                // is not present makes the call fail rather than do nothing.
                variables.DelItem(varName);
            }
        }

        public IContext New()
        {
            // The new context gets its own fresh scope and shares nothing with this one.
            return new PythonScriptingContext();
        }

        public IEnumerable<string> VariableNames
        {
            get
            {
                using (Py.GIL())
                {
                    // ToArray materializes the names while the lock is still held. A lazy Select
                    // would otherwise be enumerated after the lock was released.
                    return scope.Variables().Keys().Select(k => k.ToString(CultureInfo.InvariantCulture)).ToArray();
                }
            }
        }

        public IList<string> UsingNamespaces { get; set; }

        /// <summary>
        /// Builds a fresh snapshot on each access, looking every name up again through GetValue,
        /// which takes the lock once per name.
        /// </summary>
        public IDictionary<string, object> Variables => VariableNames.ToDictionary(n => n, GetValue);

        public void AddNamespace(string ns)
        {
            // The list is created on first use, and a namespace already present is not added
            // twice.
            UsingNamespaces ??= new List<string>();
            if (!UsingNamespaces.Contains(ns))
            {
                UsingNamespaces.Add(ns);
            }
        }

        /// <summary>The JavaScript binding scope; a Python context has none.</summary>
        public IScope Scope => null;

        public void Dispose()
        {
            using (Py.GIL())
            {
                scope?.Dispose();
            }
            scope = null;
        }

        public void UnbindAllVariables()
        {
            using (Py.GIL())
            {
                // Clears every global in the module, not only the bound variables, so imports and
                // definitions made by executed code are removed too.
                scope.Variables().Clear();
            }
        }

        public IEnumerable<string> GetAllVariables()
        {
            return VariableNames;
        }
    }
}
