using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// This class can generate scripts that change the model.
    /// The main use case is for supporting optimistic undo.
    /// Only one instance of this class is needed, so appropriate for singleton design pattern.
    /// </summary>
    /// <remarks>
    /// This class is not thread safe. (<see cref="RegisterType{T}"/>, <see cref="RegisterFormatter"/>)
    /// However, merely differ part of the map from the whole map is okay.
    /// </remarks>
    public class JavaScriptBuilder : IScriptBuilder
    {
        /// <summary>
        /// Initial capacity for builders that hold one short statement or operand; it is a hint
        /// only, and longer text still grows the buffer.
        /// </summary>
        private const int DefaultBufferSize = 24;
        private const string DefaultReferenceMethodName = "Reference";
        private const string DefaultDeferredReferenceMethodName = "DeferredReference";
        private const string NullStatement = "null";
        /// <summary>
        /// Keyed by exact runtime type, so a value of a derived type does not match an entry
        /// registered for its base type.
        /// </summary>
        private readonly Dictionary<Type, Expression> typeConverterMaps = new Dictionary<Type, Expression>();
        private readonly Dictionary<Type, Func<object, string>> typeFormatterMap = new Dictionary<Type, Func<object, string>>();
        private readonly string referenceMethodName;
        private readonly string deferredReferenceMethodName;

        /// <summary>
        /// Initializes a new instance of the <see cref="JavaScriptBuilder"/> class.
        /// </summary>
        public JavaScriptBuilder()
        {
            this.referenceMethodName = DefaultReferenceMethodName;
            this.deferredReferenceMethodName = DefaultDeferredReferenceMethodName;
        }

        /// <summary>
        /// Generate a script that bulk-changes a collection.
        /// </summary>
        /// <param name="bulkCollection">Collection.</param>
        /// <param name="action">Action taken on the collection.</param>
        /// <param name="newItems">Items replaced or added.</param>
        /// <param name="oldItems">Items replaced or removed.</param>
        /// <param name="newStartingIndex">Index where the items were added or replaced.</param>
        /// <param name="oldStartingIndex">Index where the items are removed or replaced.</param>
        /// <param name="variables">A table of parent names.</param>
        /// <returns>A script that changes the collection.</returns>
        public string ChangeBulkCollection(IRelationalContainer bulkCollection, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, Dictionary<string, object> variables)
        {
            // A container whose parent is not scriptable cannot be addressed by a script, so every
            // builder returns an empty string for it rather than throwing.
            IScriptableObject parent = bulkCollection.GetParent() as IScriptableObject;
            if (parent == null)
            {
                return string.Empty;
            }

            string propertyName = bulkCollection.GetPropertyName();

            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Replace:
                    {
                        // A container that is not an IList counts as empty, which makes isInsert
                        // false, so its additions are written as Add calls.
                        int currentCount = (bulkCollection as IList)?.Count ?? 0;
                        // The items count as an insert only when they end before the last element.
                        // For example, with 10 elements after adding 3 at index 4, 4 + 3 < 10
                        // gives Insert; adding 3 at index 7 gives 7 + 3 = 10, so the items were
                        // appended and Add is used.
                        bool isInsert = action == NotifyCollectionChangedAction.Add &&
                                       newItems != null &&
                                       newItems.Count > 0 &&
                                       newStartingIndex + newItems.Count < currentCount;

                        // A fresh instance of the first item's type supplies the default values
                        // that each item is compared against, so only properties that differ from
                        // a new object are written. The type needs a public parameterless
                        // constructor, and newItems must not be empty or null here, even for
                        // Replace.
                        object defaultValue = Activator.CreateInstance(newItems[0].GetType());
                        // Only writable public instance properties marked scriptable are replayed;
                        // the list comes from the first item's type and is applied to every item.
                        List<PropertyInfo> propertyInfos = defaultValue.GetType()
                            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                            .Where(p => p.CanWrite && p.GetCustomAttributes(typeof(ScriptableAttribute), true).Any(attr => ((ScriptableAttribute)attr).IsScriptable))
                            .ToList();

                        StringBuilder buffer = new StringBuilder();
                        int currentIndex = newStartingIndex;

                        // Counts the items appended so far, so each appended item gets its own
                        // index for the property statements that follow it.
                        int appendedCount = 0;
                        foreach (object item in newItems)
                        {
                            string script;
                            int itemIndex;
                            if (isInsert)
                            {
                                script = BuildMethodCallStatement(variables, parent, propertyName, "Insert", new[] { currentIndex, item });
                                itemIndex = currentIndex;
                                currentIndex++;
                            }
                            else if (action == NotifyCollectionChangedAction.Replace)
                            {
                                // Replace assigns each new item into the slot it took over,
                                // advancing from newStartingIndex.
                                string operand = string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", propertyName, newStartingIndex);
                                script = ChangeProperty(parent, operand, item, variables);
                                itemIndex = newStartingIndex;
                                newStartingIndex++;
                            }
                            else
                            {
                                script = BuildMethodCallStatement(variables, parent, propertyName, "Add", new[] { item });
                                // Appended items take consecutive indices from newStartingIndex,
                                // so newStartingIndex must be the index of the first appended
                                // item.
                                itemIndex = newStartingIndex + appendedCount;
                                appendedCount++;
                            }

                            buffer.AppendLine(script);

                            IScriptableObject scriptableObject = item as IScriptableObject;
                            if (scriptableObject != null)
                            {
                                foreach (PropertyInfo propertyInfo in propertyInfos)
                                {
                                    object itemValue = propertyInfo.GetValue(scriptableObject);
                                    object defaultItemValue = propertyInfo.GetValue(defaultValue);
                                    // Equals is used so that boxed value types compare by value; a
                                    // property left at its default produces no statement.
                                    if (!Equals(itemValue, defaultItemValue))
                                    {
                            // Writes the property through the collection slot, for example
                            // Items[3].Width, so it applies to the element already added at that
                            // index.
                            const string operandFormat = "{0}[{1}].{2}";
                                        string operand = string.Format(CultureInfo.InvariantCulture, operandFormat, propertyName, itemIndex, propertyInfo.Name);
                                        string propertyScript = ChangeProperty(parent, operand, itemValue, variables);
                                        buffer.AppendLine(propertyScript);
                                    }
                                }
                            }
                        }

                        // Trims the final line break so the result joins like the single-statement
                        // builders.
                        return buffer.ToString().TrimEnd('\r', '\n');
                    }

                case NotifyCollectionChangedAction.Remove:
                    {
                        StringBuilder buffer = new StringBuilder();
                        if (oldItems != null && oldItems.Count > 0)
                        {
                            // Removes from the highest index down, so earlier RemoveAt calls do
                            // not shift the indices of the ones still to run. For example, old
                            // items at 2, 3 and 4 give RemoveAt(4), RemoveAt(3), RemoveAt(2).
                            for (int i = oldItems.Count - 1; i >= 0; i--)
                            {
                                int index = oldStartingIndex + i;
                                string script = BuildMethodCallStatement(variables, parent, propertyName, "RemoveAt", new[] { (object)index });
                                buffer.AppendLine(script);
                            }
                        }

                        return buffer.ToString().TrimEnd('\r', '\n');
                    }

                case NotifyCollectionChangedAction.Reset:
                    {
                        // A reset carries no items, so it is replayed as Clear whatever the
                        // collection held.
                        return BuildMethodCallStatement(variables, parent, propertyName, "Clear");
                    }

                default:
                    {
                        // Move and any other action cannot be replayed in bulk mode.
                        throw new NotSupportedException($"Not supported action: {action}");
                    }
            }
        }

        /// <summary>
        /// Generate a script that makes a change to a collection.
        /// </summary>
        /// <param name="collection">Collection.</param>
        /// <param name="action">Action taken on the collection.</param>
        /// <param name="newItems">Items replaced or added.</param>
        /// <param name="oldItems">Items replaced or removed.</param>
        /// <param name="newStartingIndex">Index where the items were added or replaced.</param>
        /// <param name="oldStartingIndex">Index where the items are removed or replaced.</param>
        /// <param name="variables">A table of parent names.</param>
        /// <returns>A script that changes the collection.</returns>
        public string ChangeCollection(IRelationalContainer collection, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, Dictionary<string, object> variables)
        {
            string propertyName = collection.GetPropertyName();

            IScriptableObject parent = collection.GetParent() as IScriptableObject;
            if (parent == null)
            {
                return string.Empty;
            }

            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // Since it's single item action in the non-bulk mode.
                        if (newItems.Count == 0)
                        {
                            return string.Empty;
                        }

                        // Only the first new item is scripted; this path handles one item at a
                        // time.
                        var item = newItems[0];

                        //// Check whether it's the last or not.
                        var list = collection as ICollection;
                        // The count is read after the change, so an item now at the last index was
                        // appended and is written as Add; any other position is written as Insert.
                        if (list != null && newStartingIndex == list.Count - 1)
                        {
                           return BuildMethodCallStatement(variables, parent, propertyName, "Add", new[] { item });
                        }
                        return BuildMethodCallStatement(variables, parent, propertyName, "Insert", new[] { newStartingIndex, item });
                    }

                case NotifyCollectionChangedAction.Remove:
                    // Removal is scripted by index alone, which relies on oldStartingIndex
                    // pointing to the same slot when the script runs.
                    return BuildMethodCallStatement(variables, parent, propertyName, "RemoveAt", new object[] { oldStartingIndex });

                case NotifyCollectionChangedAction.Reset:
                    return BuildMethodCallStatement(variables, parent, propertyName, "Clear");

                case NotifyCollectionChangedAction.Replace:
                    {
                        string operand = string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", propertyName, newStartingIndex);
                        return ChangeProperty(parent, operand, newItems[0], variables);
                    }
            }

            // Move, and any action the switch does not handle, produces no script.
            return string.Empty;
        }

        /// <summary>
        /// Gets the comment prefix.
        /// </summary>
        /// <value>The comment prefix.</value>
        public string CommentPrefix => "//";

        /// <summary>
        /// Builds the deferred reference property setter statement.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="reference">The reference.</param>
        /// <param name="variables">The variables.</param>
        /// <returns>The statement set deferred reference to a property.</returns>
        public string BuildDeferredReferencePropertySetterStatement(IScriptableObject instance, string propertyName, IReference reference, Dictionary<string, object> variables)
        {
            StringBuilder buffer = new StringBuilder(DefaultBufferSize);

            // Names the owner through the variable table or its own variable name; an owner that
            // yields no name cannot be the target of an assignment.
            string instanceStatement = BuildRelationalStatement(instance as IRelationalObject, variables);
            if (string.IsNullOrEmpty(instanceStatement))
            {
                throw new InvalidOperationException("Invalid reference property setter value: " + instance);
            }

            buffer.Append(instanceStatement);
            buffer.AppendFormat(".{0} = ", propertyName);
            // A deferred reference is written by path through the deferred reference method; a
            // missing reference or target becomes null.
            buffer.Append(reference != null && reference.Value != null ? GetReferenceString((IRelationalObject)reference.Value, this.deferredReferenceMethodName) : NullStatement);
            buffer.Append(";");

            return buffer.ToString();
        }

        /// <summary>
        /// Builds the deferred referential list property add statement.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="reference">The reference.</param>
        /// <param name="variables">The variables.</param>
        /// <returns>The statement add deferred reference to a collection property.</returns>
        public string BuildDeferredReferentialListPropertyAddStatement(IScriptableObject instance, string propertyName, IReference reference, Dictionary<string, object> variables)
        {
            StringBuilder buffer = new StringBuilder(DefaultBufferSize);

            // Uses the variable bound in the table when there is one, and otherwise the instance's
            // own variable name, with no path walk.
            string instanceName = GetVariableNameOrDefault(variables, instance) ?? instance.GetVariableName();

            buffer.Append(instanceName);
            buffer.AppendFormat(".{0}.Add(", propertyName);
            buffer.Append(reference != null && reference.Value != null ? GetReferenceString((IRelationalObject)reference.Value, this.deferredReferenceMethodName) : NullStatement);
            buffer.Append(");");

            return buffer.ToString();
        }

        /// <summary>
        /// Generate a script that changes a scalar value in a property.
        /// </summary>
        /// <param name="instance">Instance to change.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="newValue">New value to change to.</param>
        /// <param name="references">A table of parent names/references.</param>
        /// <returns>A script that changes a scalar value in a property.</returns>
        public string ChangeProperty(IScriptableObject instance, string propertyName, object newValue, Dictionary<string, object> references)
        {
            // propertyName may be a compound operand such as Items[2] or Items[2].Width, because
            // the builders above pass indexed paths through here.
            string operand = BuildRelationalStatement(instance as IRelationalObject, references);
            string valueStatement = FormatRValueInternal(newValue, references);
            return $"{operand}.{propertyName} = {valueStatement};";
        }

        /// <summary>
        /// Generate a script that transforms to a method (specified by a method name) call.
        /// </summary>
        /// <param name="assignTo">scalar value that is assigned from the method call.</param>
        /// <param name="instance">Instance to has a method.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="references">A table of parent names/references.</param>
        /// <param name="arguments">Arguments to the method.</param>
        /// <returns>A script that invokes the method.</returns>
        public string InvokeMethod(string assignTo, IScriptableObject instance, string methodName, Dictionary<string, object> references, params object[] arguments)
        {
            if (arguments == null)
            {
                // The message states the rule: a call with no arguments must pass an empty array.
                throw new ArgumentNullException(nameof(arguments), "The arguments should not be null. If there are no arguments, an empty array should be specified.");
            }

            return this.InvokeMethodInternal(references, assignTo, instance, null, methodName, false, arguments);
        }

        /// <summary>
        /// Generate a script that changes values in a referential list.
        /// </summary>
        /// <typeparam name="T">Type of values in the list.</typeparam>
        /// <param name="referentialList"> List to change.</param>
        /// <param name="action">Action taken on the list.</param>
        /// <param name="newItems">Items replaced or added.</param>
        /// <param name="oldItems">Items replaced or removed.</param>
        /// <param name="newStartingIndex">Index where the items were added or replaced.</param>
        /// <param name="oldStartingIndex">Index where the items are removed or replaced.</param>
        /// <param name="variables">A table of parent names.</param>
        /// <returns>A script that changes the list.</returns>
        public string ChangeReferentialList<T>(ReferentialList<T> referentialList, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, Dictionary<string, object> variables) 
            where T : ScriptableObject
        {
            string propertyName = ((IRelationalContainer)referentialList).GetPropertyName();

            IScriptableObject parent = ((IRelationalContainer)referentialList).GetParent() as IScriptableObject;
            if (parent == null)
            {
                return string.Empty;
            }

            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                    // There is only one at a time.
                    var item = newItems[0];
                    return BuildMethodCallStatement(variables, parent, propertyName, "Insert", new[] { newStartingIndex, item });

                case NotifyCollectionChangedAction.Remove:
                    // There is only one at a time.
                    var removedItem = oldItems[0];
                    return BuildMethodCallStatement(variables, parent, propertyName, "Remove", new[] { removedItem });

                case NotifyCollectionChangedAction.Reset:
                    return BuildMethodCallStatement(variables, parent, propertyName, "Clear");

                case NotifyCollectionChangedAction.Replace:
                    {
                        string operand = string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", propertyName, newStartingIndex);
                        // A replacement that is not wrapped in an IReference produces no script.
                        var refValue = newItems[0] as IReference;
                        if (refValue == null)
                        {
                            return string.Empty;
                        }
                        var value = refValue.Value;
                        return ChangeProperty(parent, operand, value, variables);
                    }
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the collection add statement.
        /// </summary>
        /// <param name="variables">The variables.</param>
        /// <param name="collection">The collection.</param>
        /// <param name="item">The item.</param>
        /// <returns>A statement add item at the end of the collection.</returns>
        public string BuildCollectionAddStatement(Dictionary<string, object> variables, IRelationalContainer collection, IScriptableObject item)
        {
            string propertyName = collection.GetPropertyName();
            IScriptableObject parent = collection.GetParent() as IScriptableObject;
            if (parent == null)
            {
                return string.Empty;
            }
            return BuildMethodCallStatement(variables, parent, propertyName, "Add", new[] { item });
        }

        /// <summary>
        /// Builds the collection replace statement.
        /// </summary>
        /// <param name="variables">The variables.</param>
        /// <param name="collection">The collection.</param>
        /// <param name="item">The item.</param>
        /// <param name="indices">The indices.</param>
        /// <returns>A statement replacing item at indices.</returns>
        public string BuildCollectionReplaceStatement(Dictionary<string, object> variables, IRelationalContainer collection, object item, params int[] indices)
        {
            string propertyName = collection.GetPropertyName();
            IScriptableObject parent = collection.GetParent() as IScriptableObject;
            if (parent == null)
            {
                return string.Empty;
            }
            // Several indices address a multi-dimensional slot; for example, indices 1 and 2 give
            // Cells[1,2].
            string operand = propertyName + "[" + string.Join<int>(",", indices) + "]";
            return ChangeProperty(parent, operand, item, variables);
        }

        /// <summary>
        /// Register a factory method or constructor as an expression.
        /// </summary>
        /// <typeparam name="T">The type to register.</typeparam>
        /// <param name="instanceCreationExpression">Method or constructor expression to create an instance.</param>
        /// <remarks>If there was existing expression for the type, ignore the call.</remarks>
        public void RegisterType<T>(Expression<Func<T, T>> instanceCreationExpression)
        {
            Type type = typeof(T);
            // The first registration for a type wins, and later ones are ignored without error.
            if (this.typeConverterMaps.ContainsKey(type))
            {
                ////... For usage error by client, current process it silently.
                ////... It also can be error in the future.
                return;
            }

            Expression bodyExpression = instanceCreationExpression.Body;
            // Only a static factory call or a constructor call can be turned back into script
            // text, so anything else is rejected when it is registered.
            if (!IsStaticMethodCallExpression(bodyExpression) && !(bodyExpression is NewExpression))
            {
                throw new InvalidOperationException("instanceCreationExpression should be a static MethodCallExpression or NewExpression");
            }

            this.typeConverterMaps.Add(type, bodyExpression);
        }

        /// <summary>
        /// Registers an instance formatter.
        /// </summary>
        /// <param name="type">Type of scalar to register a formatter.</param>
        /// <param name="instanceFormatterExpression">Method or constructor expression to create an instance.</param>
        public void RegisterFormatter(Type type, Func<object, string> instanceFormatterExpression = null)
        {
            // A null formatter is ignored, and the first formatter registered for a type is kept.
            if (!this.typeFormatterMap.ContainsKey(type) && instanceFormatterExpression != null)
            {
                this.typeFormatterMap.Add(type, instanceFormatterExpression);
            }
        }

        /// <summary>
        /// Builds the reference statements.
        /// </summary>
        /// <param name="references">The references.</param>
        /// <returns>A statement assigning a reference method call to variable.</returns>
        public string BuildReferenceStatements(Dictionary<string, object> references)
        {
            StringBuilder buffer = new StringBuilder();
            foreach (var reference in references)
            {
                string referenceString = GetReferenceString((IRelationalObject)reference.Value, this.referenceMethodName);
                // Binds each variable name to its object looked up by path, so that statements
                // built later can use the short name.
                buffer.AppendLine($"{reference.Key} = {referenceString};");
            }

            return buffer.ToString();
        }

        /// <summary>
        /// Builds the create instance statement.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="references">The references.</param>
        /// <returns>A statement creating a new instance.</returns>
        public string BuildCreateInstanceStatement(IScriptableObject instance, IScriptableObject parent, Dictionary<string, object> references)
        {
            string instanceVariableName = GetVariableNameOrDefault(references, parent);
            string newVariableName = instance.GetVariableName();
            // The new object's variable name is written twice: once as the assignment target and
            // once as a quoted string argument. If the parent is not in the table, the parent
            // argument comes out empty.
            return string.Format(CultureInfo.InvariantCulture, "{0} = new {1}({2}, \"{0}\");", newVariableName, instance.GetScriptTypeName(), instanceVariableName);
        }

        /// <summary>
        /// Builds the delete instance statement.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="references">The references.</param>
        /// <returns>A statement deleting an instance.</returns>
        public string BuildDeleteInstanceStatement(IScriptableObject instance, IScriptableObject parent, Dictionary<string, object> references)
        {
            string instanceVariableName = GetVariableNameOrDefault(references, instance);
            return "Delete(" + instanceVariableName + ");";
        }

        /// <summary>
        /// Builds the rename instance statement.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="newName">The new name.</param>
        /// <param name="references">The references.</param>
        /// <returns>A statement renaming an instance.</returns>
        public string BuildRenameInstanceStatement(IScriptableObject instance, string newName, Dictionary<string, object> references)
        {
            // The script assigns the result of Rename to a variable named after the new name,
            // passing the instance and the name as arguments.
            return this.InvokeMethod(newName, null, "Rename", references, instance, newName);
        }

        /// <summary>
        /// Get a variable name for the instance from the variable list.
        /// </summary>
        /// <param name="references">Variable list</param>
        /// <param name="instance">An instance.</param>
        /// <returns>Variable name in the variable list if the instance was contained. Otherwise null.</returns>
        private static string GetVariableNameOrDefault(Dictionary<string, object> references, object instance)
        {
            // Compares values by reference. With a null table the result is null, so HasValue is
            // false. If nothing matches, the default pair gives a null key, which is also returned
            // as null.
            var result = references?.FirstOrDefault(kvp => kvp.Value == instance);
            if (!result.HasValue)
            {
                return null;
            }
            return result.Value.Key;
        }

        /// <summary>
        /// Checks whether an expression is a static method call expression or not.
        /// </summary>
        /// <param name="expression">An expression instance.</param>
        /// <returns>True if it's a static method call expression, false otherwise.</returns>
        private static bool IsStaticMethodCallExpression(Expression expression)
        {
            MethodCallExpression methodCallExpression = expression as MethodCallExpression;
            if (methodCallExpression == null)
            {
                return false;
            }

            if (!methodCallExpression.Method.IsStatic)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets a reference string.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="referenceMethodName">Name of the reference method.</param>
        /// <returns>A reference string.</returns>
        private static string GetReferenceString(IRelationalObject instance, string referenceMethodName)
        {
            if (string.IsNullOrWhiteSpace(referenceMethodName))
            {
                throw new ArgumentException("The ReferenceMethodName cannot be null or blank.");
            }

            // The path is inserted between quotes without escaping.
            return referenceMethodName + "(\"" + instance.GetPath() + "\")";
        }

        /// <summary>
        /// Builds a statement that invokes a method.
        /// </summary>
        /// <param name="variables">The variables.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>A method invocation script.</returns>
        private string BuildMethodCallStatement(Dictionary<string, object> variables, IScriptableObject instance, string propertyName, string methodName, params object[] arguments)
        {
            return this.InvokeMethodInternal(variables, null, instance, propertyName, methodName, true, arguments);
        }

        /// <summary>
        /// Builds the relational statement.
        /// </summary>
        /// <param name="relationalObject">The relational object.</param>
        /// <param name="references">The references.</param>
        /// <param name="giveName">if set to <c>true</c> [give name].</param>
        /// <returns>A relational statement.</returns>
        /// <exception cref="System.ArgumentNullException">relationalObject</exception>
        private string BuildRelationalStatement(IRelationalObject relationalObject, Dictionary<string, object> references, bool giveName = true)
        {
            if (relationalObject == null)
            {
                throw new ArgumentNullException(nameof(relationalObject));
            }

            StringBuilder buffer = new StringBuilder(DefaultBufferSize);
            // Walks from the object up through its parents, putting one path segment in front at
            // each step. The first scriptable ancestor that has a variable name becomes the root,
            // and the walk stops there.
            for (var obj = relationalObject; obj != null; obj = obj.GetParent())
            {
                IScriptableObject scriptableObject = obj as IScriptableObject; 
                if (scriptableObject != null)
                {
                    string variableName = scriptableObject.GetVariableName();
                    if (!string.IsNullOrWhiteSpace(variableName))
                    {
                        if (giveName)
                        {
                            // An entry in the table takes precedence over the object's own
                            // variable name, so objects that were already bound are written by
                            // their short name.
                            variableName = GetVariableNameOrDefault(references, scriptableObject) ?? variableName;
                            buffer.Insert(0, variableName);
                            return buffer.ToString();
                        }
                        
                        // With giveName false, the root is written as a path lookup instead of a
                        // variable name.
                        var reference = GetReferenceString((IRelationalObject)scriptableObject, this.referenceMethodName);
                        buffer.Insert(0, reference);
                        return buffer.ToString();
                    }
                }

                // A parent link through a property adds ".Name". A link through a collection item
                // adds ".Name[index]". A link of any other kind adds nothing to the path.
                Relation relation = obj.GetParentRelation();
                PropertyRelation propertyRelation = relation as PropertyRelation;
                if (propertyRelation != null)
                {
                    buffer.Insert(0, "." + propertyRelation.PropertyName);
                    continue;
                }

                ItemRelation itemRelation = relation as ItemRelation;
                if (itemRelation != null)
                {
                    buffer.Insert(0, $".{itemRelation.PropertyName}[{itemRelation.Index}]");
                    continue;
                }
            }

            // If no ancestor has a variable name, the path starts with "." and has no root.
            return buffer.ToString();
        }

        /// <summary>
        /// Formats an r value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="references">The references.</param>
        /// <returns>An r value.</returns>
        private string FormatRValueInternal(object value, Dictionary<string, object> references)
        {
            if (value == null)
            {
                return NullStatement;
            }

            string result;
            // Registered creation expressions are tried before formatters, so a type that has both
            // is always written as a constructor or factory call.
            if (TryBuildCreateInstanceStatementWithRegisteredExpression(value, out result))
            {
                return result;
            }

            if (TryFormatValueWithRegisteredFormatter(value, out result))
            {
                return result;
            }

            IReference referneceValue = value as IReference;
            if (referneceValue != null)
            {
                // An IReference is written as its target: a variable if one is bound, otherwise a
                // path lookup.
                value = referneceValue.Value;
            }

            var relationalObject = value as IRelationalObject;
            if (relationalObject != null)
            {
                // See whether the instance is already used in the script by a variable.
                return GetVariableNameOrDefault(references, relationalObject) ?? GetReferenceString(relationalObject, this.referenceMethodName);
            }

            return FormatValueInternal(value);
        }

        /// <summary>
        /// Tries the build create instance statement using registered expression.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="script">[Output] The statement that create an instance.</param>
        /// <returns>
        ///   <c>true</c> if statement was built. <c>false</c> otherwise.
        /// </returns>
        /// <exception cref="System.InvalidOperationException">Invalid expression for creating the concept.</exception>
        private bool TryBuildCreateInstanceStatementWithRegisteredExpression(object value, out string script)
        {
            Type valueType = value.GetType();
            Expression creationExpression;
            if (this.typeConverterMaps.TryGetValue(valueType, out creationExpression))
            {
                NewExpression newExpression = creationExpression as NewExpression;
                if (newExpression != null)
                {
                    StringBuilder scriptBuffer = new StringBuilder(DefaultBufferSize);
                    HandleNewInstanceCall(value, newExpression, scriptBuffer);
                    script = scriptBuffer.ToString();
                    return true;
                }

                if (!IsStaticMethodCallExpression(creationExpression))
                {
                    throw new InvalidOperationException("Invalid expression for creating the concept.");
                }

                MethodCallExpression methodCallExpression = creationExpression as MethodCallExpression;
                // The prefix comes from the call's return type, which for a factory is taken to be
                // the type that declares it; for example, Point.FromXY(...).
                string methodName = methodCallExpression.Type.Name + "." + methodCallExpression.Method.Name;
                object[] arguments = this.GetArgumentsValue(value, methodCallExpression.Arguments).ToArray();
                script = this.InvokeMethodInternalNoSemicolon(null, null, null, null, methodName, true, arguments);
                return true;
            }

            script = null;
            return false;
        }

        /// <summary>
        /// Tries the format value with registered formatter.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="script">The script.</param>
        /// <returns>
        ///   <c>true</c> if statement was built. <c>false</c> otherwise.
        /// </returns>
        private bool TryFormatValueWithRegisteredFormatter(object value, out string script)
        {
            Type valueType = value.GetType();
            Func<object, string> instanceFormatter;
            if (this.typeFormatterMap.TryGetValue(valueType, out instanceFormatter))
            {
                string result = instanceFormatter.Invoke(value);

                // If the return value of the expression is null, do not use it.
                if (result != null)
                {
                    script = result;
                    return true;
                }
            }

            script = null;
            return false;
        }

        /// <summary>
        /// Formats a value (non-reference type).
        /// </summary>
        /// <param name="value">A reference value.</param>
        /// <param name="giveName">True if it needs to give name to the value, false otherwise.</param>
        /// <returns>A script of the value.</returns>
        private string FormatValueInternal(object value, bool giveName = true)
        {
            IRelationalObject relationalval = value as IRelationalObject;
            if (relationalval != null)
            {
                return BuildRelationalStatement(relationalval, null, giveName);
            }

            return FormatNonRelationalValue(value);
        }

        /// <summary>
        /// Generates text format of a non-relational value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>A value string mapping of a value</returns>
        private static string FormatNonRelationalValue(object value)
        {
            if (value == null)
            {
                return NullStatement;
            }

            Type valueType = value.GetType();

            if (valueType == typeof(bool))
            {
                return (bool)value ? "true" : "false";
            }

            if (valueType == typeof(string))
            {
                // Strings are quoted after escaping so that their contents cannot end the literal.
                return "\"" + ((string)value).Escape() + "\"";
            }

            if (valueType.GetTypeInfo().IsEnum)
            {
                // Enums are written as TypeName.Member, without the namespace.
                return valueType.Name + "." + value;
            }

            if (valueType.GetTypeInfo().IsPrimitive)
            {
                // The invariant culture keeps the decimal separator as "." whatever the machine's
                // culture is.
                return string.Format(CultureInfo.InvariantCulture, "{0}", value);
            }

            if (value is Guid)
            {
                return "new " + valueType.Name + "(" + "\"" + value + "\"" + ")";
            }

            IFormattable formattableValue = value as IFormattable;
            if (formattableValue != null)
            {
                return formattableValue.ToString(null, CultureInfo.InvariantCulture);
            }

            // A value of a type with no formatting rule is written as its type name only, so its
            // contents are not kept.
            return value.GetType().Name;
        }

        /// <summary>
        /// Handles the new instance call.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="newExpression">The new expression.</param>
        /// <param name="scriptBuffer">The script buffer.</param>
        private void HandleNewInstanceCall(object value, NewExpression newExpression, StringBuilder scriptBuffer)
        {
            // Builds the text from right to left: the closing parenthesis first, then the
            // arguments from last to first, and the constructor name last.
            scriptBuffer.Insert(0, ")");
            var argumentExpressions = newExpression.Arguments;
            object[] arguments = this.GetArgumentsValue(value, argumentExpressions).ToArray();
            for (var loop = arguments.Length - 1; loop >= 0; loop--)
            {
                StringBuilder argumentBuffer = new StringBuilder(DefaultBufferSize);
                // Uses FormatValueInternal, not the r-value path, so arguments never use variable
                // names or registered formatters.
                argumentBuffer.Append(this.FormatValueInternal(arguments[loop]));
                scriptBuffer.Insert(0, argumentBuffer.ToString());
                scriptBuffer.Insert(0, 0 == loop ? string.Empty : ", ");
            }

            scriptBuffer.Insert(0, "new " + newExpression.Type.Name + "(");
        }

        /// <summary>
        /// Gets the arguments value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>The arguments.</returns>
        private IEnumerable<object> GetArgumentsValue(object instance, IEnumerable<Expression> arguments)
        {
            List<object> result = new List<object>();
            foreach (Expression argument in arguments)
            {
                // An argument that is neither a constant nor a property access is passed through
                // as the expression object itself.
                object value = argument;
                switch (argument.NodeType)
                {
                    case ExpressionType.Constant:
                        value = ((ConstantExpression)argument).Value;
                        break;

                    case ExpressionType.MemberAccess:
                        PropertyInfo valueProperty = ((MemberExpression)argument).Member as PropertyInfo;
                        if (valueProperty != null)
                        {
                            // Each property access in the registered expression is read from the
                            // value being formatted, so the expression's parameter stands for that
                            // value.
                            value = valueProperty.GetValue(instance, null);

                            Func<object, string> formatter;
                            if (argument.Type == typeof(double) && this.typeFormatterMap.TryGetValue(typeof(double), out formatter))
                            {
                                // A double passes through the registered double formatter and is
                                // parsed back, so its rounding carries into the constructor
                                // argument; the formatter must produce invariant-culture numeric
                                // text.
                                value = Convert.ToDouble(formatter.Invoke(value), CultureInfo.InvariantCulture);
                            }
                        }

                        break;
                }

                result.Add(value);
            }

            return result;
        }

        /// <summary>
        /// Invokes a method called statement (a complete statement, semicolon will be appended).
        /// </summary>
        /// <param name="variables">The variables.</param>
        /// <param name="assignTo">Assignment. Only a scalar variable is allowed.</param>
        /// <param name="instance">The callee.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="useRValueFormatting">if set to <c>true</c> [use r value formatting].</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>A method invocation script.</returns>
        private string InvokeMethodInternal(Dictionary<string, object> variables, string assignTo, IScriptableObject instance, string propertyName, string methodName, bool useRValueFormatting, params object[] arguments)
        {
            return this.InvokeMethodInternalNoSemicolon(variables, assignTo, instance, propertyName, methodName, useRValueFormatting, arguments) + ";";
        }

        /// <summary>
        /// Invokes a method called statement.
        /// </summary>
        /// <param name="references">The references.</param>
        /// <param name="assignTo">Assignment. Only a scalar variable is allowed.</param>
        /// <param name="instance">The callee.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="useRValueFormatting">if set to <c>true</c> [use r value formatting].</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>A method invocation script.</returns>
        private string InvokeMethodInternalNoSemicolon(Dictionary<string, object> references, string assignTo, IScriptableObject instance, string propertyName, string methodName, bool useRValueFormatting, params object[] arguments)
        {
            StringBuilder buffer = new StringBuilder(DefaultBufferSize);

            // A null argument array is treated as a call with no arguments.
            arguments = arguments ?? new object[0];

            if (assignTo != null)
            {
                buffer.AppendFormat("{0} = ", assignTo);
            }

            if (instance != null)
            {
                string relationalStatement = BuildRelationalStatement(instance as IRelationalObject, references);
                buffer.AppendFormat("{0}.", relationalStatement);
                if (propertyName != null)
                {
                    buffer.AppendFormat("{0}.", propertyName);
                }
            }

            buffer.Append(methodName);

            buffer.Append("(");
            for (int i = 0; i < arguments.Length; i++)
            {
                if (i > 0)
                {
                    buffer.Append(", ");
                }

                if (useRValueFormatting)
                {
                    string argumentStatement = this.FormatRValueInternal(arguments[i], references);
                    buffer.Append(argumentStatement);
                }
                else
                {
                    string argumentStatement = this.FormatRValueInternal(arguments[i], references);
                    buffer.Append(argumentStatement);
                }
            }

            buffer.Append(")");

            return buffer.ToString();
        }

        public string ChangeObservableTableColumn<T>(
            ObservableTable<T> observableTable,
            Expression<Action<int>> operation,
            int index,
            Dictionary<string, object> variables) where T : new()
        {
            string propertyName = ((IRelationalContainer)observableTable).GetPropertyName();
            IScriptableObject parent = ((IRelationalContainer)observableTable).GetParent() as IScriptableObject;
            if (parent == null)
            {
                return string.Empty;
            }

            // The operation expression supplies only the method name; the column index is the
            // single argument.
            return BuildMethodCallStatement(variables, parent, propertyName, ExpressionUtilities.GetName(operation), index);
        }

        public string ChangeObservableTableElement<T>(ObservableTable<T> observableTable, NotifyTableChangedEventArgs e, Dictionary<string, object> variables) where T : new()
        {
            return this.ChangeObservableTableElement(typeof(T), observableTable, e, variables);
        }

        public string ChangeObservableTableElement(Type elementType, IList observableTable, NotifyTableChangedEventArgs e, Dictionary<string, object> variables)
        {
            if (!observableTable.GetType().Is(typeof(ObservableTable<>)))
            {
                throw new ArgumentException("It should be an ObservableTable", nameof(observableTable));
            }

            string propertyName = ((IRelationalContainer)observableTable).GetPropertyName();

            IScriptableObject parent = ((IRelationalContainer)observableTable).GetParent() as IScriptableObject;
            if (parent == null)
            {
                return string.Empty;
            }

            // A cell is addressed as Name[row][column].
            string operand = string.Format(CultureInfo.InvariantCulture, "{0}[{1}][{2}]", propertyName, e.RowIndex, e.ColumnIndex);

            // When the new item is not a list, the cell is written with the element type's default
            // value; otherwise the first element of the list is used.
            object value = Activator.CreateInstance(elementType);
            var listValue = e.NewItem as IList;
            if (listValue != null)
            {
                value = listValue[0];
            }
            return ChangeProperty(parent, operand, value, variables);
        }

        public string ChangeObservableTableRow<T>(ObservableTable<T> observableTable, NotifyCollectionChangedAction action, int rowIndex, Dictionary<string, object> variables) where T : new()
        {
            string propertyName = ((IRelationalContainer)observableTable).GetPropertyName();

            IScriptableObject parent = ((IRelationalContainer)observableTable).GetParent() as IScriptableObject;
            if (parent == null)
            {
                return string.Empty;
            }

            switch (action)
            {
                case NotifyCollectionChangedAction.Reset:
                    // The explicit null makes the params array itself null, and it is then treated
                    // as no arguments, giving Clear().
                    return BuildMethodCallStatement(variables, parent, propertyName, "Clear", null);
                case NotifyCollectionChangedAction.Add:
                    return BuildMethodCallStatement(variables, parent, propertyName, "InsertRowAt", rowIndex);
                case NotifyCollectionChangedAction.Remove:
                    return BuildMethodCallStatement(variables, parent, propertyName, "RemoveRowAt", rowIndex);
                default:
                    throw new InvalidOperationException("Invalid operation on ObservableTable.");
            }
        }
    }
}
