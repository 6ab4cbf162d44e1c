/*
 * Runs JavaScript commands against one long-lived execution context that keeps its variables
 * between calls. Namespaces, global types, global objects, known types and registered extension
 * methods are only collected in lists. Each Execute builds a fresh expression from their current
 * contents, so an addition applies to later commands. Binding, lookup and removal of variables go
 * straight to the shared context.
 */
using OBBEBEX.Sigma.Scripting.JavaScript;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Text;

    using GALDALOR.Commons.ModelCore;

    using OBBEBEX.Sigma.ApplicationCore;
    using OBBEBEX.Sigma.Scripting;
    using OBBEBEX.Sigma.Scripting.Core;

    using JavaScriptExpression = OBBEBEX.Sigma.Scripting.JavaScript.JavaScriptExpression;

    public class ScriptingService : IScriptingService, IScriptingServiceConfig
    {
        private readonly JavaScriptExecutionContext context;
        private readonly IList<object> globalObjects = new List<object>();
        private readonly IList<Type> globalTypes = new List<Type>();
        private readonly IList<Type> knownTypes = new List<Type>();
        private readonly IList<string> namespaces = new List<string>();

        /// <summary>
        /// Kept as the non-generic base type so expressions of different delegate types can share
        /// one list.
        /// </summary>
        private readonly List<ExtensionMethod> extensionMethods = new List<ExtensionMethod>();
        private readonly IScriptableQuantityProvider quantityProvider;

        public ScriptingService(IScriptableQuantityProvider quantityProvider)
        {
            this.quantityProvider = quantityProvider;
            this.context = new JavaScriptExecutionContext();
            // Both double and single quotes are unquoted by default; subclasses can change this
            // through the protected setter, and Execute copies the value onto each new expression.
            this.StringUnquotingOption = JavaScriptExpression.StringUnquotingOptions.DoubleQuotesAndSinqleQuotes;
        }

        public IEnumerable<object> GlobalObjects => this.globalObjects;

        public IEnumerable<string> Namespaces => this.namespaces;

        public IEnumerable<Type> KnownTypes => this.knownTypes;

        public IEnumerable<Type> GlobalTypes => this.globalTypes;

        public IContext Context => this.context;

        protected JavaScriptExpression.StringUnquotingOptions StringUnquotingOption { get; set; }

        /// <summary>
        /// Unlike the type and namespace adders, this accepts the same object more than once.
        /// </summary>
        public void AddGlobalObject(object globalObject)
        {
            this.globalObjects.Add(globalObject);
        }

        public void AddGlobalType(Type type)
        {
            if (!this.globalTypes.Contains(type))
            {
                this.globalTypes.Add(type);
            }
        }

        public void AddKnownType(Type type)
        {
            if (!this.knownTypes.Contains(type))
            {
                this.knownTypes.Add(type);
            }
        }

        public void AddNamespace(string name)
        {
            if (this.namespaces.Contains(name))
            {
                return;
            }

            this.namespaces.Add(name);
        }

        public void BindVariable(string variableName, object value)
        {
            if (string.IsNullOrEmpty(variableName))
            {
                throw new ArgumentException("variableName is invalid");
            }

            this.context.BindVariable(variableName, value);
        }

        public void BindWrappedVariable(string variableName, object value, string wrapperClassName)
        {
            throw new NotSupportedException();
        }

        public object Execute(string command, Func<string, int, bool> beforeStatementExecute = null, Func<string, int, Exception, bool> onStatementExecuted = null)
        {
            var scriptExpression = new JavaScriptExpression(this.namespaces, this.globalTypes, this.globalObjects, this.knownTypes) { QuantityProvider = this.quantityProvider };
            foreach (var method in this.extensionMethods)
            {
                method.RegisterOn(scriptExpression);
            }

            if(scriptExpression.Options != null)
            {
                scriptExpression.Options.StringUnquotingOption = StringUnquotingOption;
            }

            // The context's statement hooks are saved here and restored in finally, so even a
            // failing command leaves the context with the hooks it had before.
            var originalBeforeStatementExecute = this.context.BeforeStatementExecute;
            var originalOnStatementExecuted = this.context.OnStatementExecuted;
            try
            {
                if(beforeStatementExecute != null)
                {
                    scriptExpression.NotifyBeforeStatementExecute((string s, int l) => beforeStatementExecute(s, l));
                }

                if(onStatementExecuted != null)
                {
                    scriptExpression.NotifyOnStatementExecuted((string s, int l, Exception exception) => onStatementExecuted(s, l, exception));
                }

                // A trailing newline is added only when missing, so "x = 1" is parsed as "x =
                // 1\n". A null command throws here, and finally still runs.
                if (!command.EndsWith("\n"))
                {
                    command += "\n";
                }

                scriptExpression.Parse(command);
                return scriptExpression.Evaluate(this.context);
            }
            catch (OBBEBEX.Sigma.Scripting.ScriptException ex)
            {
                // Library script errors are rethrown as the model-core ScriptException wrapping
                // the original; other exceptions pass through unchanged.
                throw new GALDALOR.Commons.ModelCore.ScriptException(ex);
            }
            finally
            {
                this.context.BeforeStatementExecute = originalBeforeStatementExecute;
                this.context.OnStatementExecuted = originalOnStatementExecuted;
            }
        }

        public T GetValue<T>(string variableName)
        {
            // The cast throws when the stored value is not a T.
            return (T)this.context.GetValue(variableName);
        }

        public object GetValue(string variableName)
        {
            return this.context.GetValue(variableName);
        }

        public bool HasVariable(string variableName)
        {
            // A null or empty name reports false instead of reaching the context, unlike binding
            // and unbinding, which throw for such names.
            if (string.IsNullOrEmpty(variableName))
            {
                return false;
            }

            return this.context.HasVariable(variableName);
        }

        public bool HasVariable(IScriptableObject scriptableObject)
        {
            // Searches the bound values, not the names, using the object's default equality.
            return this.context.Variables.Values.Contains(scriptableObject);
        }

        public void RegisterExtensionMethod<T>(string methodName, Expression<T> expression)
        {
            this.extensionMethods.Add(new ExtensionMethod<T> { MethodName = methodName, Expression = expression });
        }

        public string SuggestVariableName(string initialVariableName)
        {
            // Appends 1, 2, 3 and so on to the initial name and returns the first unbound
            // candidate. With "x" and "x1" bound, it tries "x1", strips the digits, then returns
            // "x2". The loop has no upper bound and ends only when a free name is found.
            StringBuilder nameBuilder = new StringBuilder(initialVariableName);

            for (int i = 1;; i++)
            {
                var number = i.ToString(System.Globalization.CultureInfo.InvariantCulture);

                nameBuilder.Append(number);
                var suggestedName = nameBuilder.ToString();
                if (!this.HasVariable(suggestedName))
                {
                    return suggestedName;
                }

                if (i > 0)
                {
                    // Removing exactly the appended digits puts the builder back to the initial
                    // name before the next number is added.
                    nameBuilder.Remove(nameBuilder.Length - number.Length, number.Length);
                }
            }
        }

        public void UnbindVariable(string variableName)
        {
            if (string.IsNullOrEmpty(variableName))
            {
                throw new ArgumentException("variableName is invalid");
            }

            this.context.UnbindVariable(variableName);
        }

        public void UnbindAllVariables()
        {
            // Copies the keys first so that unbinding does not change the collection being
            // enumerated.
            foreach (var variableName in this.context.Variables.Keys.ToArray())
            {
                this.context.UnbindVariable(variableName);
            }
        }

        public IEnumerable<string> GetAllVariables()
        {
            return this.context.Variables.Keys;
        }


        /// <summary>
        /// Holds a method name and a typed expression until Execute registers them on each newly
        /// built expression.
        /// </summary>
        private abstract class ExtensionMethod
        {
            public abstract void RegisterOn(JavaScriptExpression scriptExpression);

            public string MethodName { get; set; }
        }

        private class ExtensionMethod<T> : ExtensionMethod
        {
            public Expression<T> Expression { get; set; }

            public override void RegisterOn(JavaScriptExpression scriptExpression)
            {
                // Calls the generic registration with this subclass's T, which the non-generic
                // list alone cannot supply.
                scriptExpression.RegisterExtensionMethod(this.MethodName, this.Expression);
            }
        }

    }
}
