namespace GALDALOR.Commons.ModelCore
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq.Expressions;

    /// <summary>
    /// Helper interface to generate the reverse engineered script that re-creates 
    /// the current state of the application. This interface defines the related 
    /// operations.
    /// Language specific implementations of this can be used to describe state into
    /// the target language.
    /// </summary>
    public interface IScriptBuilder
    {
        /// <summary>
        /// Prefix written before comment lines in generated script.
        /// </summary>
        string CommentPrefix { get; }

        /// <summary>
        /// Creates a command in reverse engineering script representing changes to the specified
        /// collection. (e.g. setting a property to a collection, add, remove, move, assign to
        /// items within the collection etc).
        /// </summary>
        /// <param name="collection">Target collection  that has changed.</param>
        /// <param name="action">The type of action.</param>
        /// <param name="newItems">The new list of items.</param>
        /// <param name="oldItems">The old list of items.</param>
        /// <param name="newStartingIndex">The new starting index.</param>
        /// <param name="oldStartingIndex">The old starting index.</param>
        /// <returns>Script that implements the command.</returns>
        string ChangeCollection(IRelationalContainer collection, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, Dictionary<string, object> variables);

        /// <summary>
        /// Creates a command in reverse engineering script representing changes to the specified
        /// bulk collection. Can contain multiple objects.
        /// </summary>
        /// <param name="bulkCollection">Target collection that has changed.</param>
        /// <param name="action">The type of action.</param>
        /// <param name="newItems">The new list of items.</param>
        /// <param name="oldItems">The old list of items.</param>
        /// <param name="newStartingIndex">The new starting index.</param>
        /// <param name="oldStartingIndex">The old starting index.</param>
        /// <returns>Script that implements the command.</returns>
        string ChangeBulkCollection(IRelationalContainer bulkCollection, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, Dictionary<string, object> variables);

        /// <summary>
        /// Creates a command that reverse engineers a change in property in the
        /// specified instance of IScriptableObject.
        /// </summary>
        /// <param name="instance">The target instance in which property has changed.</param>
        /// <param name="propertyName">The name of the property that has changed.</param>
        /// <param name="newValue">The new value.</param>
        /// <returns>Script that implements the command.</returns>
        string ChangeProperty(IScriptableObject instance, string propertyName, object newValue, Dictionary<string, object> variables);

        /// <summary>
        /// Creates a command in reverse engineering script representing a methodInvocation on the
        /// specified instance of IScriptableObject. The assignee denotes the limited support for
        /// return value.
        /// </summary>
        /// <param name="assignTo">Return value of the method invocation, assigned to a variable or null.</param>
        /// <param name="instance">The target instance on which the method invocation was performed.</param>
        /// <param name="methodName">The name of the method that was invoked.</param>
        /// <param name="arguments">The arguments to the method.</param>
        /// <returns>Script that implements the command.</returns>
        string InvokeMethod(string assignTo, IScriptableObject instance, string methodName, Dictionary<string, object> variables, params object[] arguments);

        /// <summary>
        /// Creates command(s) to reverse engineers all the unresolved references.
        /// By the end of executing all the commands, the external reference shall be resolved.
        /// If there are no resolvable references, this returns null.
        /// </summary>
        /// <returns>Script that implements the command.</returns>
        string BuildReferenceStatements(Dictionary<string, object> variables);

        /// <summary>
        /// Creates commands in reverse engineering script representing creation of the specified script able instance under a certain parent target instance.
        /// </summary>
        /// <param name="instance">Instance to create.</param>
        /// <param name="parent">Parent to contain the instance.</param>
        /// <returns>Script that implements the command.</returns>
        string BuildCreateInstanceStatement(IScriptableObject instance, IScriptableObject parent, Dictionary<string, object> variables);

        /// <summary>
        /// Creates commands in reverse engineering script representing deletion of the specified instance under a certain parent target instance.
        /// </summary>
        /// <param name="instance">Instance to delete.</param>
        /// <param name="parent">The parent from which to delete.</param>
        /// <returns>Script that implements the command.</returns>
        string BuildDeleteInstanceStatement(IScriptableObject instance, IScriptableObject parent, Dictionary<string, object> variables);

        /// <summary>
        /// Creates commands in reverse engineering script representing renaming (changing) of the instance name an existing instance in the target script.
        /// </summary>
        /// <param name="instance">Instance of the name to change.</param>
        /// <param name="newName">The new name to replace the old name.</param>
        /// <returns>Script that implements the command.</returns>
        string BuildRenameInstanceStatement(IScriptableObject instance, string newName, Dictionary<string, object> variables);

        /// <summary>
        /// Creates command in reverse engineering script representing addition of an item to a collection in the target script.
        /// </summary>
        /// <param name="collection">The collection to add into.</param>
        /// <param name="item">The item to add.</param>
        /// <returns>Script that implements the command.</returns>
        string BuildCollectionAddStatement(Dictionary<string, object> variables, IRelationalContainer collection, IScriptableObject item);

        /// <summary>
        /// Creates command in reverse engineering script representing an assignment operation in the target script.
        /// </summary>
        /// <param name="collection">The collection to replace item from.</param>
        /// <param name="item">The item to replace with.</param>
        /// <param name="indices">The indices to replace at. Could be 1D, 2D, 3D array etc.</param>
        /// <returns>Script that implements the command.</returns>
        string BuildCollectionReplaceStatement(Dictionary<string, object> variables, IRelationalContainer collection, object item, params int[] indices);

        /// <summary>
        /// Creates commands in reverse engineering script representing changes to the referential list in the target script.
        /// </summary>
        /// <param name="referentialList">Target referential list.</param>
        /// <param name="action">The type of action.</param>
        /// <param name="newItems">The new list of items.</param>
        /// <param name="oldItems">The old list of items.</param>
        /// <param name="newStartingIndex">The new starting index.</param>
        /// <param name="oldStartingIndex">The old starting index.</param>
        /// <returns>Script that implements the command.</returns>
        string ChangeReferentialList<T>(ReferentialList<T> referentialList, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, Dictionary<string, object> variables) where T : ScriptableObject;

        /// <summary>
        /// Creates commands in reverse engineering script representing a change to the specified row of a ObservableTable in the target script.
        /// </summary>
        /// <param name="observableTable">Target table.</param>
        /// <param name="action">The type of action.</param>
        /// <param name="rowIndex">The zero-based indices of rows being affected.</param>
        /// <returns>Script that implements the command.</returns>
        string ChangeObservableTableRow<T>(ObservableTable<T> observableTable, NotifyCollectionChangedAction action, int rowIndex, Dictionary<string, object> variables) where T : new();

        /// <summary>
        /// Create commands in reverse engineering script representing a change to the specified column of an ObservableTable in the target script.
        /// </summary>
        /// <param name="observableTable">Target table.</param>
        /// <param name="operation">The operation to perform.</param>
        /// <param name="index">The zero-based column index, which is calculated from where the first cell begins.</param>
        string ChangeObservableTableColumn<T>(ObservableTable<T> observableTable, Expression<Action<int>> operation, int index, Dictionary<string, object> variables) where T : new();

        /// <summary>
        /// Create commands in reverse engineering script representing a change to an element of the specified table in the target script.
        /// </summary>
        /// <param name="e">Event</param>
        string ChangeObservableTableElement<T>(ObservableTable<T> observableTable, NotifyTableChangedEventArgs e, Dictionary<string, object> variables) where T : new();

        /// <summary>
        /// Create commands in reverse engineering script representing a change to the specified <code>observableTable.</code> in the target script.
        /// </summary>
        /// <param name="observableTable">Target table.</param>
        /// <param name="e">Event</param>
        /// <param name="variables">List of all the variables defined in the model</param>
        string ChangeObservableTableElement(Type elementType, IList observableTable, NotifyTableChangedEventArgs e, Dictionary<string, object> variables);

        /// <summary>
        /// Builds script to resolve a property node.
        /// </summary>
        string BuildDeferredReferencePropertySetterStatement(IScriptableObject instance, string propertyName, IReference reference, Dictionary<string, object> variables);

        /// <summary>
        /// Builds script to resolve a Collection Property Node
        /// </summary>
        string BuildDeferredReferentialListPropertyAddStatement(IScriptableObject instance, string propertyName, IReference reference, Dictionary<string, object> variables);
        
        /// <summary>
        /// Registers how instances of T are written when building script; the expression takes an
        /// instance and describes its creation.
        /// </summary>
        void RegisterType<T>(Expression<Func<T, T>> instanceCreationExpression);

        /// <summary>
        /// With no formatter given, a default formatting is used for the type.
        /// </summary>
        void RegisterFormatter(Type type, Func<object, string> instanceFormatterExpression = null);
    }
}
