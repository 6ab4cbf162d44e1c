/*
 * Routes script-generation calls to either a Python or a JavaScript builder, chosen by the
 * ScriptingLanguage property, so callers use one IScriptBuilder whatever the language. Both
 * builders are created in the constructor and kept for the proxy's lifetime. Only the active
 * builder receives statement-building calls, while type and formatter registration go to both so
 * either can take over after a language switch. Until ScriptingLanguage is first set, no builder
 * is active and every forwarded member, CommentPrefix included, returns null.
 * ScriptingCapabilities separately records which scripting back ends are usable, starting with
 * JavaScript on and Python off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq.Expressions;
using GALDALOR.Commons.ModelCore;

namespace OBBEBEX.Sigma.ApplicationCore
{
    public class ScriptBuilderProxy : IScriptBuilder, IScriptingLanguageSelector
    {
        private readonly PythonScriptBuilder pythonScriptBuilder;
        private readonly JavaScriptBuilder javaScriptBuilder;
        /// <summary>
        /// Optional per-type factory that supplies a JavaScript formatter when RegisterFormatter is
        /// called without an explicit one; may be null.
        /// </summary>
        private readonly Func<Type, Func<object, string>> formatJsFunction;
        /// <summary>
        /// Python counterpart of formatJsFunction, consulted the same way.
        /// </summary>
        private readonly Func<Type, Func<object, string>> formatPythonFunction;
        /// <summary>
        /// Null until the ScriptingLanguage setter runs, which is why every forwarding member uses
        /// a null-conditional call.
        /// </summary>
        private IScriptBuilder currentScriptBuilder;
        private ScriptingLanguage scriptingLanguage;

        /// <summary>
        /// Both factory arguments are optional; the two builders are created here regardless of
        /// which language is chosen later.
        /// </summary>
        public ScriptBuilderProxy(Func<Type, Func<object, string>> formatJsFunction = null, Func<Type, Func<object, string>> formatPythonFunction = null)
        {
            this.formatJsFunction = formatJsFunction;
            this.formatPythonFunction = formatPythonFunction;
            javaScriptBuilder = new JavaScriptBuilder();
            pythonScriptBuilder = new PythonScriptBuilder();
        }

        public ScriptingLanguage ScriptingLanguage
        {
            get { return scriptingLanguage; }
            set
            {
                // Only Python selects the Python builder; every other value selects the JavaScript
                // builder.
                currentScriptBuilder = (value == ScriptingLanguage.Python) ? pythonScriptBuilder : javaScriptBuilder;
                scriptingLanguage = value;
            }
        }

        public string CommentPrefix => currentScriptBuilder?.CommentPrefix;

        /// <summary>
        /// Every forwarding member below follows the same pattern: pass all arguments unchanged to
        /// the active builder and return its script text, or null when no builder is active.
        /// </summary>
        public string ChangeCollection(IRelationalContainer collection, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, Dictionary<string, object> variables)
            => currentScriptBuilder?.ChangeCollection(collection, action, newItems, oldItems, newStartingIndex, oldStartingIndex, variables);

        public string ChangeBulkCollection(IRelationalContainer bulkCollection, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, Dictionary<string, object> variables)
            => currentScriptBuilder?.ChangeBulkCollection(bulkCollection, action, newItems, oldItems, newStartingIndex, oldStartingIndex, variables);

        public string ChangeProperty(IScriptableObject instance, string propertyName, object newValue, Dictionary<string, object> variables)
            => currentScriptBuilder?.ChangeProperty(instance, propertyName, newValue, variables);

        public string InvokeMethod(string assignTo, IScriptableObject instance, string methodName, Dictionary<string, object> variables, params object[] arguments)
            => currentScriptBuilder?.InvokeMethod(assignTo, instance, methodName, variables, arguments);

        public string BuildReferenceStatements(Dictionary<string, object> variables)
            => currentScriptBuilder?.BuildReferenceStatements(variables);

        public string BuildCreateInstanceStatement(IScriptableObject instance, IScriptableObject parent, Dictionary<string, object> variables)
            => currentScriptBuilder?.BuildCreateInstanceStatement(instance, parent, variables);

        public string BuildDeleteInstanceStatement(IScriptableObject instance, IScriptableObject parent, Dictionary<string, object> variables)
            => currentScriptBuilder?.BuildDeleteInstanceStatement(instance, parent, variables);

        public string BuildRenameInstanceStatement(IScriptableObject instance, string newName, Dictionary<string, object> variables)
            => currentScriptBuilder?.BuildRenameInstanceStatement(instance, newName, variables);

        public string BuildCollectionAddStatement(Dictionary<string, object> variables, IRelationalContainer collection, IScriptableObject item)
            => currentScriptBuilder?.BuildCollectionAddStatement(variables, collection, item);

        public string BuildCollectionReplaceStatement(Dictionary<string, object> variables, IRelationalContainer collection, object item, params int[] indices)
            => currentScriptBuilder?.BuildCollectionReplaceStatement(variables, collection, item, indices);

        public string ChangeReferentialList<T>(ReferentialList<T> referentialList, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, Dictionary<string, object> variables) where T : ScriptableObject
            => currentScriptBuilder?.ChangeReferentialList(referentialList, action, newItems, oldItems, newStartingIndex, oldStartingIndex, variables);

        public string ChangeObservableTableRow<T>(ObservableTable<T> observableTable, NotifyCollectionChangedAction action, int rowIndex, Dictionary<string, object> variables) where T : new()
            => currentScriptBuilder?.ChangeObservableTableRow(observableTable, action, rowIndex, variables);

        public string ChangeObservableTableColumn<T>(ObservableTable<T> observableTable, Expression<Action<int>> operation, int index, Dictionary<string, object> variables) where T : new()
            => currentScriptBuilder?.ChangeObservableTableColumn(observableTable, operation, index, variables);

        public string ChangeObservableTableElement<T>(ObservableTable<T> observableTable, NotifyTableChangedEventArgs e, Dictionary<string, object> variables) where T : new()
            => currentScriptBuilder?.ChangeObservableTableElement(observableTable, e, variables);

        /// <summary>
        /// Non-generic overload for callers that know the element type only at run time; the Type
        /// and the untyped IList are passed straight through.
        /// </summary>
        public string ChangeObservableTableElement(Type elementType, IList observableTable, NotifyTableChangedEventArgs e, Dictionary<string, object> variables)
            => currentScriptBuilder?.ChangeObservableTableElement(elementType, observableTable, e, variables);

        public string BuildDeferredReferencePropertySetterStatement(IScriptableObject instance, string propertyName, IReference reference, Dictionary<string, object> variables)
            => currentScriptBuilder?.BuildDeferredReferencePropertySetterStatement(instance, propertyName, reference, variables);

        public string BuildDeferredReferentialListPropertyAddStatement(IScriptableObject instance, string propertyName, IReference reference, Dictionary<string, object> variables)
            => currentScriptBuilder?.BuildDeferredReferentialListPropertyAddStatement(instance, propertyName, reference, variables);

        /// <summary>
        /// Registers on both builders rather than only the active one, so a type is known to
        /// whichever language is selected later, and registering before or after setting
        /// ScriptingLanguage has the same effect.
        /// </summary>
        public void RegisterType<T>(Expression<Func<T, T>> instanceCreationExpression)
        {
            javaScriptBuilder.RegisterType(instanceCreationExpression);
            pythonScriptBuilder.RegisterType(instanceCreationExpression);
        }

        /// <summary>
        /// Resolves the formatter per language: an explicit instanceFormatterExpression goes to
        /// both builders; otherwise each builder gets its own factory's result for this type, or
        /// null when that factory is absent. Example: with only a JavaScript factory and no
        /// explicit formatter, JavaScript receives formatJsFunction(type) and Python receives null.
        /// </summary>
        public void RegisterFormatter(Type type, Func<object, string> instanceFormatterExpression = null)
        {
            javaScriptBuilder.RegisterFormatter(type, instanceFormatterExpression ?? formatJsFunction?.Invoke(type));
            pythonScriptBuilder.RegisterFormatter(type, instanceFormatterExpression ?? formatPythonFunction?.Invoke(type));
        }
    }

    /// <summary>
    /// Reports which scripting back ends can be used; the setters are internal, so only code in
    /// this assembly, such as ScriptingServiceProxy after a successful Python start-up, can change
    /// them.
    /// </summary>
    public class ScriptingCapabilities : IScriptingCapabilities
    {
        /// <summary>
        /// Flag to determine if the python scripting service and its dependencies are available
        /// </summary>
        public bool SupportsPython { get; internal set; }
        /// <summary>
        /// Flag to determine if the javascript scripting service and its dependencies are available
        /// </summary>
        public bool SupportsJavascript { get; internal set; }

        /// <summary>
        /// JavaScript is assumed available from the start, while Python stays off until something
        /// confirms it.
        /// </summary>
        public ScriptingCapabilities()
        {
            SupportsJavascript = true;
            SupportsPython = false;
        }
    }
}
