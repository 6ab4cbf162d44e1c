namespace OBBEBEX.Sigma.ApplicationCore
{
    using System.Reflection;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Text;

    using GALDALOR.Commons.ModelCore;

    using QuantityTypes;

    /// <summary>
    /// Python script builder
    /// </summary>
    public class PythonScriptBuilder : IScriptBuilder
    {
        /// <summary>
        /// Default buffer size for string builder.
        /// </summary>
        private const int DefaultBufferSize = 24;

        /// <summary>
        /// The name of the default find method.
        /// </summary>
        private const string DefaultReferenceMethodName = "FindConcept";

        /// <summary>
        /// The name of the default deferred reference method.
        /// </summary>
        /// <remarks>
        /// We need to defer the checking of real reference of an object in property as this script
        /// can be executed as a child item relation and its parent is not instantiated yet.
        /// </remarks>
        private const string DefaultDeferredReferenceMethodName = "DeferredReference";

        private const string NoneStatement = "None";

        /// <remarks>
        /// Key is a concept type, e.g. GALDALOR.Sesam.Sacs.Concepts.Wind.Wind10Min
        /// Value is the instantiation expression, e.g. QuantityTypes.Velocity.FromSIUnits(1.0)
        /// </remarks>
        private readonly Dictionary<Type, Expression> typeConverterMaps;

        /// <summary>
        /// Key is the type, e.g. QuantityTypes.Velocity.
        /// Value is the formatter expression, e.g. y => ((Velocity)y).Value().
        /// </summary>
        private readonly Dictionary<Type, Func<object, string>> typeFormatterMap;

        /// <summary>
        /// The method name for referencing an object before it is created.
        /// </summary>
        private readonly string referenceMethodName;

        /// <summary>
        /// The method name for referencing an object which may not be created.
        /// </summary>
        private readonly string deferredReferenceMethodName;

        public string ChangeBulkCollection(
    IRelationalContainer bulkCollection,
    NotifyCollectionChangedAction action,
    IList newItems,
    IList oldItems,
    int newStartingIndex,
    int oldStartingIndex,
    Dictionary<string, object> variables)
        {
            // A container without a scriptable parent has no path to address in the script, so
            // nothing is recorded for it.
            var parent = bulkCollection.GetParent() as IScriptableObject;
            if (parent == null)
            {
                return string.Empty;
            }

            var propertyName = bulkCollection.GetPropertyName();

            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Replace:
                    // When the container is not an IList the count is taken as 0, and an Add is
                    // then always scripted as Add, never as Insert.
                    var existingCount = (bulkCollection as IList)?.Count ?? 0;
                    // An Add counts as an insert only when the new block ends before the end of
                    // the list. With 5 items after the event, adding 2 at index 1 gives 1 + 2 < 5,
                    // so Insert is used; adding 2 at index 3 gives 3 + 2 = 5, so Add is used.
                    var isInsert = action == NotifyCollectionChangedAction.Add && 
                    newItems != null && newItems.Count > 0 && 
                    newStartingIndex + newItems.Count < existingCount;
                    
                    // The new items are compared against a default-constructed instance of the
                    // first item's type, so the first item must exist and its type must have a
                    // public parameterless constructor. All items are checked against this one
                    // type's property list.
                    var defaultInstance = Activator.CreateInstance(newItems[0].GetType());
                    // Only public, writable properties marked scriptable are replayed after
                    // creation. Properties that still hold their default value are skipped, so the
                    // script carries only the values a user changed.
                    var properties = defaultInstance.GetType()
                        .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.CanWrite && p.GetCustomAttributes(typeof(ScriptableAttribute), true).Any(attr => ((ScriptableAttribute)attr).IsScriptable))
                        .ToList();

                    var sb = new StringBuilder();
                    
                    int currentIndex = newStartingIndex;
                    int itemsAddedCount = 0;
                    
                    foreach (var item in newItems)
                    {
                        string creationScript;
                        // This index is where the new item sits once the statement runs; the
                        // property setters below address it as propertyName[index].
                        int actualIndexForProperties = currentIndex;
                        
                        if (isInsert)
                        {
                            creationScript = BuildMethodCallStatement(variables, parent, propertyName, "Insert", currentIndex, item);
                            actualIndexForProperties = currentIndex;
                            // Each inserted item moves the next insert position forward, so a
                            // block of items keeps its original order.
                            currentIndex++;
                        }
                        else if (action == NotifyCollectionChangedAction.Replace)
                        {
                            var replacePropertyName = string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", propertyName, newStartingIndex);
                            creationScript = ChangeProperty(parent, replacePropertyName, item, variables);
                            actualIndexForProperties = newStartingIndex;
                            // A Replace event can cover several items; newStartingIndex is
                            // advanced so each item replaces its own slot.
                            newStartingIndex++;
                        }
                        else
                        {
                            creationScript = BuildMethodCallStatement(variables, parent, propertyName, "Add", item);
                            // Appended items land at consecutive indices beginning at the event's
                            // starting index, so the offset grows with each item added.
                            actualIndexForProperties = newStartingIndex + itemsAddedCount;
                            itemsAddedCount++;
                        }

                        sb.AppendLine(creationScript);

                        if (item is IScriptableObject so)
                        {
                            foreach (var prop in properties)
                            {
                                var currentVal = prop.GetValue(so);
                                var defaultVal = prop.GetValue(defaultInstance);

                                // Equals is used so value types and types that override Equals
                                // compare by value rather than by reference.
                                if (!Equals(currentVal, defaultVal))
                                {
                                    var propScriptName = string.Format(CultureInfo.InvariantCulture, "{0}[{1}].{2}", propertyName, actualIndexForProperties, prop.Name);
                                    var setterScript = ChangeProperty(parent, propScriptName, currentVal, variables);
                                    sb.AppendLine(setterScript);
                                }
                            }
                        }                    
                    }                    
                    // Trailing line breaks are trimmed so a batch yields the same shape of result
                    // as a single statement: lines joined by newlines with none at the end.
                    return sb.ToString().TrimEnd('\r', '\n');

                case NotifyCollectionChangedAction.Remove:
                    var sbRemove = new StringBuilder();
                    if (oldItems != null && oldItems.Count > 0)
                    {
                        // Items are removed from the last one back to the first so the earlier
                        // indices are not shifted by the removals. Removing 3 items at index 2
                        // yields RemoveAt(4), RemoveAt(3), RemoveAt(2).
                        for (int i = oldItems.Count - 1; i >= 0; i--)
                        {
                            int removeAt = oldStartingIndex + i;
                            var removeScript = BuildMethodCallStatement(variables, parent, propertyName, "RemoveAt", removeAt);
                            sbRemove.AppendLine(removeScript);
                        }
                    }
                    return sbRemove.ToString().TrimEnd('\r', '\n');

                case NotifyCollectionChangedAction.Reset:
                    return BuildMethodCallStatement(variables, parent, propertyName, "Clear");

                default:
                    // Move and any other action have no script form for bulk collections and are
                    // rejected, unlike ChangeCollection, which ignores them.
                    throw new NotSupportedException($"Not supported action: {action}");
            }
        }




        /// <summary>
        /// Initializes a new instance of the <see cref="PythonScriptBuilder"/> class.
        /// </summary>
        public PythonScriptBuilder()
        {
            this.typeConverterMaps = new Dictionary<Type, Expression>();
            this.typeFormatterMap = new Dictionary<Type, Func<object, string>>();
            this.referenceMethodName = DefaultReferenceMethodName;
            this.deferredReferenceMethodName = DefaultDeferredReferenceMethodName;
        }

        public string CommentPrefix => "#";

        public string ChangeCollection(
            IRelationalContainer collection,
            NotifyCollectionChangedAction action,
            IList newItems,
            IList oldItems,
            int newStartingIndex,
            int oldStartingIndex,
            Dictionary<string, object> variables)
        {
            var propertyName = collection.GetPropertyName();
            var parent = collection.GetParent() as IScriptableObject;
            if (parent == null)
            {
                return string.Empty;
            }

            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                    // An Add event with no items produces no script.
                    if (newItems.Count == 0)
                    {
                        return string.Empty;
                    }

                    // Only the first item is scripted; a single event is expected to carry one
                    // item.
                    var newItem = newItems[0];
                    var collectionAsCollection = collection as ICollection;
                    // Add is scripted only when the item landed in the last slot, which means the
                    // event index equals the count after the add. Any other position is replayed
                    // as Insert at the event index. If the container is not an ICollection, Insert
                    // is always used.
                    if (collectionAsCollection != null && newStartingIndex == collectionAsCollection.Count - 1)
                    {
                        return this.BuildMethodCallStatement(variables, parent, propertyName, "Add", newItem);
                    }
                    else
                    {
                        return this.BuildMethodCallStatement(variables, parent, propertyName, "Insert", newStartingIndex, newItem);
                    }

                case NotifyCollectionChangedAction.Remove:
                    // Only the starting index is scripted, so one RemoveAt is written per event,
                    // whatever the number of old items.
                    return this.BuildMethodCallStatement(variables, parent, propertyName, "RemoveAt", oldStartingIndex);
                
                case NotifyCollectionChangedAction.Reset:
                    return this.BuildMethodCallStatement(variables, parent, propertyName, "Clear");
                
                case NotifyCollectionChangedAction.Replace:
                    var replacePropertyName = string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", propertyName, newStartingIndex);
                    // A replace is written as an indexed assignment, for example Items[3] = value,
                    // and not as a method call.
                    return this.ChangeProperty(parent, replacePropertyName, newItems[0], variables);
                
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds the deferred reference property setter statement.
        /// </summary>
        /// <param name="instance">The instance whose reference property is being set.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="reference">The reference.</param>
        /// <param name="variables">The variables.</param>
        /// <returns>
        /// The python script
        /// </returns>
        /// <exception cref="System.InvalidOperationException">Thrown if the setter value is invalid.</exception>
        public string BuildDeferredReferencePropertySetterStatement(
            IScriptableObject instance,
            string propertyName,
            IReference reference,
            Dictionary<string, object> variables)
        {
            var setter = new StringBuilder(DefaultBufferSize);
            var instanceStatement = BuildRelationalStatement(instance as IRelationalObject, variables);
            if (string.IsNullOrEmpty(instanceStatement))
            {
                // The target object must resolve to a script path; otherwise the setter would
                // begin with an empty receiver.
                throw new InvalidOperationException("Invalid reference property setter value: " + instance);
            }

            setter.Append(instanceStatement);
            setter.AppendFormat(".{0} = ", propertyName);

            // The referenced type name is needed even when the reference is empty, so that None
            // can be written as typed, for example Reference[Node](None).
            var referencedType = reference.GetReferencedType().Name;
            // The value is written as a deferred lookup by path rather than a direct find, because
            // the target may not exist yet when this line runs.
            setter.Append(reference != null && reference.Value != null
                ? this.GetReferenceString((IRelationalObject)reference.Value, referencedType)
                : GetNoneReference(referencedType));
            return setter.ToString();
        }

        /// <summary>
        /// Builds the deferred referential list add statement.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="reference">The reference.</param>
        /// <param name="variables">The variables.</param>
        /// <returns>
        /// The python script
        /// </returns>
        public string BuildDeferredReferentialListPropertyAddStatement(
            IScriptableObject instance,
            string propertyName,
            IReference reference,
            Dictionary<string, object> variables)
        {
            var setter = new StringBuilder(DefaultBufferSize);
            // A variable bound to the instance is used if one exists; otherwise the instance's own
            // variable name is used.
            var instanceName = GetVariableNameOrDefault(variables, instance) ?? instance.GetVariableName();
            setter.Append(instanceName);
            setter.AppendFormat(".{0}.Add(", propertyName);

            var referencedType = reference.GetReferencedType().Name;
            setter.Append(reference != null && reference.Value != null
                ? this.GetReferenceString((IRelationalObject)reference.Value, referencedType)
                : GetNoneReference(referencedType));

            setter.Append(")");
            return setter.ToString();
        }

        /// <summary>
        /// Changes the property.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="references">The references.</param>
        /// <returns>
        /// The python script
        /// </returns>
        public string ChangeProperty(IScriptableObject instance, string propertyName, object newValue, Dictionary<string, object> references)
        {
            var left = BuildRelationalStatement(instance as IRelationalObject, references);
            var right = this.FormatRValueInternal(newValue, references);

            // Reference values are wrapped in a typed constructor, for example x.Prop =
            // Reference[Node](FindConcept("a/b")). The inner part comes from formatting the
            // reference's target.
            IReference newReference = newValue as IReference;
            if (newReference != null)
            {
                var newReferenceTypeName = newReference.GetReferencedType().Name;
                // The generic arity suffix is removed from the CLR name, so Reference`1 becomes
                // Reference.
                var referenceTypeName = GetGenericTypeBaseName(typeof(Reference<>));
                return $"{left}.{propertyName} = {referenceTypeName}[{newReferenceTypeName}]({right})";
            }

            return $"{left}.{propertyName} = {right}";
        }

        /// <summary>
        /// Invokes the method.
        /// </summary>
        /// <param name="assignTo">The variable name to assign the method call returned value to.</param>
        /// <param name="instance">The instance to invoke method.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="references">The references.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>
        /// The python script
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Null <paramref name="arguments" />.</exception>
        public string InvokeMethod(string assignTo, IScriptableObject instance, string methodName, Dictionary<string, object> references, params object[] arguments)
        {
            if (arguments == null)
            {
                // Callers must pass an empty array when there are no arguments; null is rejected
                // here rather than quietly treated as empty.
                throw new ArgumentNullException("arguments", "The arguments should not be null. If there are no arguments, an empty array should be specified.");
            }

            // Arguments are formatted as general values, so model objects become variable names or
            // lookups.
            return this.InvokeMethodInternal(references, assignTo, instance, null, methodName, false, arguments);
        }

        /// <summary>
        /// Changes the type of the referential list.
        /// </summary>
        /// <typeparam name="T">Type of the item in the collection</typeparam>
        /// <param name="referentialList">The referential list.</param>
        /// <param name="action">The action.</param>
        /// <param name="newItems">The new items.</param>
        /// <param name="oldItems">The old items.</param>
        /// <param name="newStartingIndex">The new starting index.</param>
        /// <param name="oldStartingIndex">The old starting index.</param>
        /// <param name="variables">The variables.</param>
        /// <returns>The python script.</returns>
        public string ChangeReferentialList<T>(
            ReferentialList<T> referentialList,
            NotifyCollectionChangedAction action,
            IList newItems,
            IList oldItems,
            int newStartingIndex,
            int oldStartingIndex,
            Dictionary<string, object> variables)
            where T : ScriptableObject
        {
            var propertyName = ((IRelationalContainer)referentialList).GetPropertyName();
            var parent = ((IRelationalContainer)referentialList).GetParent() as IScriptableObject;
            if (parent == null)
            {
                return string.Empty;
            }

            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Referential list adds are always scripted as Insert at the event index, even
                    // at the end of the list.
                    var newItem = newItems[0];
                    return this.BuildMethodCallStatement(variables, parent, propertyName, "Insert", newStartingIndex, newItem);
                case NotifyCollectionChangedAction.Remove:
                    var oldItem = oldItems[0];
                    // Removal is scripted by value (Remove(item)) rather than by index, so the
                    // item is formatted as a variable or a lookup by path.
                    return this.BuildMethodCallStatement(variables, parent, propertyName, "Remove", oldItem);
                case NotifyCollectionChangedAction.Reset:
                    return this.BuildMethodCallStatement(variables, parent, propertyName, "Clear");
                case NotifyCollectionChangedAction.Replace:
                    var replacePropertyName = string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", propertyName, newStartingIndex);
                    var newReference = newItems[0] as IReference;
                    if (newReference != null)
                    {
                        return this.ChangeProperty(parent, replacePropertyName, newReference, variables);
                    }

                    // A replacement that is not a reference produces no script.
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds the collection add statement.
        /// </summary>
        /// <param name="variables">The variable dictionary.</param>
        /// <param name="collection">The collection.</param>
        /// <param name="item">The item.</param>
        /// <returns>The python script.</returns>
        public string BuildCollectionAddStatement(Dictionary<string, object> variables, IRelationalContainer collection, IScriptableObject item)
        {
            var propertyName = collection.GetPropertyName();
            var parent = collection.GetParent() as IScriptableObject;
            if (parent != null)
            {
                return this.BuildMethodCallStatement(variables, parent, propertyName, "Add", item);
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the collection replace statement.
        /// </summary>
        /// <param name="variables">The variable dictionary.</param>
        /// <param name="collection">The collection.</param>
        /// <param name="item">The item.</param>
        /// <param name="indices">The indices to find the element to be replaced.</param>
        /// <returns>
        /// The python script.
        /// </returns>
        public string BuildCollectionReplaceStatement(Dictionary<string, object> variables, IRelationalContainer collection, object item, params int[] indices)
        {
            var row = collection.GetPropertyName();
            var parent = collection.GetParent() as IScriptableObject;
            if (parent == null)
            {
                return string.Empty;
            }

            // Multi-dimensional indices are joined by commas, so indices 2 and 5 give Rows[2,5].
            var path = row + "[" + string.Join(",", indices) + "]";
            return ChangeProperty(parent, path, item, variables);
        }

        /// <summary>
        /// Registers the type and the instantiation expression.
        /// </summary>
        /// <typeparam name="T">The type for conversion.</typeparam>
        /// <param name="instanceCreationExpression">The instance creation expression.</param>
        public void RegisterType<T>(Expression<Func<T, T>> instanceCreationExpression)
        {
            var type = typeof(T);
            // The first registration for a type wins; later registrations are ignored rather than
            // overwriting it.
            if (this.typeConverterMaps.ContainsKey(type))
            {
                return;
            }

            var body = instanceCreationExpression.Body;
            // Only a static factory call or a constructor call can be turned back into script
            // text, so other lambda bodies fail here at registration time rather than at
            // formatting time.
            if (!IsStaticMethodCallExpression(body) && !(body is NewExpression))
            {
                throw new InvalidOperationException("instanceCreationExpression should be a static MethodCallExpression or NewExpression");
            }

            this.typeConverterMaps.Add(type, body);
        }

        /// <summary>
        /// Registers the formatter.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="instanceFormatterExpression">The instance formatter expression.</param>
        public void RegisterFormatter(Type type, Func<object, string> instanceFormatterExpression = null)
        {
            // As with types, the first formatter for a type wins, and a null formatter is ignored.
            if (!this.typeFormatterMap.ContainsKey(type) && instanceFormatterExpression != null)
            {
                this.typeFormatterMap.Add(type, instanceFormatterExpression);
            }
        }

        /// <summary>
        /// Builds the reference statements.
        /// </summary>
        /// <param name="references">The references.</param>
        /// <returns>The python code.</returns>
        public string BuildReferenceStatements(Dictionary<string, object> references)
        {
            StringBuilder stmtBuffer = new StringBuilder();
            foreach (var reference in references)
            {
                // Each bound variable becomes an assignment that looks the object up by path, for
                // example n1 = FindConcept("Model/Nodes/n1"). The variables can then be used by
                // the lines that follow.
                var findObject = this.GetFindObject(reference.Value as IRelationalObject);
                stmtBuffer.AppendLine($"{reference.Key} = {findObject}");
            }

            return stmtBuffer.ToString();
        }

        /// <summary>
        /// Builds the create instance statement.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="references">The references.</param>
        /// <returns>
        /// The python script.
        /// </returns>
        public string BuildCreateInstanceStatement(IScriptableObject instance, IScriptableObject parent, Dictionary<string, object> references)
        {
            // The parent is written by its bound variable name. If the parent is not bound, the
            // argument text is empty.
            var parentVariable = GetVariableNameOrDefault(references, parent);
            var instanceName = instance.GetVariableName();
            // The variable name is used twice: as the assigned variable and as the object's name
            // argument. For example, n1 = Node(parent, "n1").
            return string.Format(CultureInfo.InvariantCulture, "{0} = {1}({2}, \"{0}\")", instanceName, instance.GetScriptTypeName(), parentVariable);
        }

        /// <summary>
        /// Builds the delete instance statement.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="references">The references.</param>
        /// <returns>The python script.</returns>
        public string BuildDeleteInstanceStatement(IScriptableObject instance, IScriptableObject parent, Dictionary<string, object> references)
        {
            var instanceVariable = GetVariableNameOrDefault(references, instance);
            return "Delete(" + instanceVariable + ");";
        }

        /// <summary>
        /// Builds the rename instance statement.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="newName">The new name.</param>
        /// <param name="references">The references.</param>
        /// <returns>The python script.</returns>
        public string BuildRenameInstanceStatement(IScriptableObject instance, string newName, Dictionary<string, object> references)
        {
            // The renamed object is assigned back to a variable carrying the new name, so later
            // lines can refer to it by that name. The call is made without a receiver, for example
            // b = Rename(a, "b").
            return this.InvokeMethod(newName, null, "Rename", references, instance, newName);
        }

        private static string GetVariableNameOrDefault(Dictionary<string, object> references, object instance)
        {
            // Variables are matched by reference identity. When several keys point to the same
            // object, the first one in enumeration order is used.
            var variableKvp = references?.FirstOrDefault(kvp => kvp.Value == instance);
            return variableKvp?.Key;
        }

        /// <summary>
        /// Determines whether the specified expression is a static method call expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns><c>True</c> if the specified expression is a static method call expression; otherwise, <c>False</c>.</returns>
        private static bool IsStaticMethodCallExpression(Expression expression)
        {
            var call = expression as MethodCallExpression;
            // Instance method calls are rejected because the script has no receiver to call them
            // on.
            return call?.Method?.IsStatic == true;
        }

        /// <summary>
        /// Gets the reference string.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="referenceTypeName">Name of the concept reference type.</param>
        /// <returns>The python code.</returns>
        /// <exception cref="System.ArgumentException">If the <c>ReferenceMethodName</c> is blank or null.</exception>
        private string GetReferenceString(IRelationalObject instance, string referenceTypeName)
        {
            // The check is on the type name, although the error message speaks of the method name.
            if (!string.IsNullOrWhiteSpace(referenceTypeName))
            {
                return $"{this.deferredReferenceMethodName}(\"{instance.GetPath()}\", {referenceTypeName})";
            }

            throw new ArgumentException("The ReferenceMethodName cannot be null or blank.");
        }

        /// <summary>
        /// Builds the method call statement.
        /// </summary>
        /// <param name="variables">The variable mapping of an instance.</param>
        /// <param name="instance">The instance on which the method call is invoked against.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>The python script.</returns>
        private string BuildMethodCallStatement(Dictionary<string, object> variables, IScriptableObject instance, string propertyName, string methodName, params object[] arguments)
        {
            // Calls are scripted against a property of the instance, for example
            // parent.Items.Add(x).
            return this.InvokeMethodInternal(variables, null, instance, propertyName, methodName, true, arguments);
        }

        /// <summary>
        /// Builds the relational statement.
        /// </summary>
        /// <param name="relationalObject">The instance.</param>
        /// <param name="references">The references.</param>
        /// <returns>The python script.</returns>
        /// <exception cref="System.ArgumentNullException">instance.</exception>
        private static string BuildRelationalStatement(IRelationalObject relationalObject, Dictionary<string, object> references)
        {
            if (relationalObject == null)
            {
                throw new ArgumentNullException("relationalObject");
            }

            var stmtBuffer = new StringBuilder(DefaultBufferSize);

            // The walk goes up through the parents until it finds a scriptable object that has a
            // variable name. Each hop puts its property or indexed item segment in front, so the
            // path builds up from the root, for example model.Nodes[2].Load.
            IRelationalObject currentObject = relationalObject;
            while (currentObject != null)
            {
                var s = currentObject as IScriptableObject;
                if (s != null)
                {
                    var variableName = s.GetVariableName();
                    if (!string.IsNullOrWhiteSpace(variableName))
                    {
                        // A bound variable for this ancestor takes precedence over the ancestor's
                        // own name.
                        variableName = GetVariableNameOrDefault(references, s) ?? variableName;
                        stmtBuffer.Insert(0, variableName);
                        return stmtBuffer.ToString();
                    }
                }

                var relation = currentObject.GetParentRelation();
                PropertyRelation propertyRelation = relation as PropertyRelation;
                ItemRelation itemRelation;
                if (propertyRelation != null)
                {
                    stmtBuffer.Insert(0, "." + propertyRelation.PropertyName);
                }
                else if ((itemRelation = relation as ItemRelation) != null)
                {
                    stmtBuffer.Insert(0, $".{itemRelation.PropertyName}[{itemRelation.Index}]");
                }

                currentObject = currentObject.GetParent();
            }

            // If no ancestor has a variable name, the result is only the segments and starts with
            // a dot.
            return stmtBuffer.ToString();
        }

        /// <summary>
        /// Formats the value internal.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="references">The reference variables.</param>
        /// <returns>The python script.</returns>
        private string FormatRValueInternal(object value, Dictionary<string, object> references)
        {
            // Null equals to None
            if (value == null)
            {
                return NoneStatement;
            }

            string script;
            // A registered constructor or factory is tried before the formatter. The formatter
            // applies only to quantity types.
            if (this.TryBuildCreateInstanceStatementWithRegisteredExpression(value, out script)
                || (value.GetType().Is<IQuantity>() && TryFormatValueWithRegisteredFormatter(value, out script)))
            {
                return script;
            }

            var reference = value as IReference;
            if (reference != null)
            {
                // The reference is unwrapped so its target is written either as a variable or as a
                // lookup by path.
                value = reference.Value;
            }

            var relationalObject = value as IRelationalObject;
            if (relationalObject != null)
            {
                // Objects bound to a variable are written by name; any others are located by path
                // when the script runs.
                return GetVariableNameOrDefault(references, relationalObject) ?? this.GetFindObject(relationalObject);
            }

            // At this point the unwrapped value may still be null, and it is then written as None.
            return FormatValueInternal(value);
        }

        /// <summary>
        /// Gets the find string.
        /// </summary>
        /// <param name="relationalObject">The object.</param>
        /// <returns>The python code.</returns>
        private string GetFindObject(IRelationalObject relationalObject)
        {
            return this.referenceMethodName + "(\"" + relationalObject.GetPath() + "\")";
        }

        /// <summary>
        /// Builds the create instance statement with registered expression.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="script">The script.</param>
        /// <returns><c>True</c> if the statement is built based on registered expression; otherwise, <c>False</c>.</returns>
        /// <exception cref="System.InvalidOperationException">Invalid expression for creating the concept.</exception>
        private bool TryBuildCreateInstanceStatementWithRegisteredExpression(object value, out string script)
        {
            var type = value.GetType();
            Expression expression;
            if (this.typeConverterMaps.TryGetValue(type, out expression))
            {
                var newExpression = expression as NewExpression;
                if (newExpression != null)
                {
                    var scriptBuffer = new StringBuilder(DefaultBufferSize);
                    this.HandleNewInstanceCall(value, newExpression, scriptBuffer);
                    script = scriptBuffer.ToString();
                    return true;
                }

                if (!IsStaticMethodCallExpression(expression))
                {
                    throw new InvalidOperationException("Invalid expression for creating the concept.");
                }

                var methodCallExpression = expression as MethodCallExpression;
                // The script writes the factory as ResultType.Method. With a static factory this
                // gives, for example, Velocity.FromSIUnits(...).
                var typeName = methodCallExpression.Type.Name + "." + methodCallExpression.Method.Name;
                var parameters = this.GetArgumentsValue(value, methodCallExpression.Arguments).ToArray();
                // The factory call is built without a receiver, and its arguments are formatted
                // again as values.
                script = this.InvokeMethodInternalNoSemicolon(null, null, null, null, typeName, true, parameters);
                return true;
            }

            script = null;
            return false;
        }

        private bool TryFormatValueWithRegisteredFormatter(object value, out string script)
        {
            var type = value.GetType();
            Func<object, string> formatter;
            if (this.typeFormatterMap.TryGetValue(type, out formatter))
            {
                var formattedValue = formatter(value);
                // A formatter that returns null lets the value fall through to the default
                // formatting.
                if (formattedValue != null)
                {
                    script = formattedValue;
                    return true;
                }
            }

            script = null;
            return false;
        }

        /// <summary>
        /// Formats the value internal.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The python script.</returns>
        private static string FormatValueInternal(object value)
        {
            var relationalObject = value as IRelationalObject;
            if (relationalObject != null)
            {
                return BuildRelationalStatement(relationalObject, null);
            }

            return FormatNonRelationalValue(value);
        }

        /// <summary>
        /// Formats the non relational value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The python script.</returns>
        private static string FormatNonRelationalValue(object value)
        {
            if (value == null)
            {
                return NoneStatement;
            }

            var type = value.GetType();
            if (type == typeof(bool))
            {
                return (bool)value ? "True" : "False";
            }

            if (type == typeof(string))
            {
                return "\"" + ((string)value).Escape() + "\"";
            }

            if (type.GetTypeInfo().IsEnum)
            {
                // Enums are written qualified by the type name, for example Direction.North.
                return type.Name + "." + value;
            }

            if (type.GetTypeInfo().IsPrimitive)
            {
                // Primitives use the invariant culture, so decimals always use a dot.
                return string.Format(CultureInfo.InvariantCulture, "{0}", value);
            }

            if (value is Guid)
            {
                return type.Name + "(\"" + value + "\")";
            }

            var quantity = value as IQuantity;
            if (quantity != null)
            {
                // A quantity's invariant text is split at the first space into a number and a
                // unit, so "9.81 m/s^2" becomes 9.81 * Unit('m/s^2'). Text with no space falls
                // through to the IFormattable path.
                var parts = quantity
                    .ToString(null, CultureInfo.InvariantCulture)
                    .Split(' ');
                if (parts.Length > 1)
                {
                    var v = parts[0];
                    var unit = parts[1];
                    return v + " * Unit('" + unit + "')";
                }
            }

            var intf = value as IFormattable;
            if (intf == null)
            {
                // Values with no textual form are written only as their type name.
                return value.GetType().Name;
            }

            return intf.ToString(null, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Handles the new instance call.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="newExpression">The new expression.</param>
        /// <param name="scriptBuffer">The script buffer.</param>
        private void HandleNewInstanceCall(object value, NewExpression newExpression, StringBuilder scriptBuffer)
        {
            // The call is built from right to left: the closing parenthesis comes first, then each
            // argument with its separator is placed in front, and the type name goes in last. For
            // two arguments this gives T(a, b).
            scriptBuffer.Insert(0, ")");
            var args = newExpression.Arguments;
            var argumentsValue = this.GetArgumentsValue(value, args).ToArray();
            for (int i = argumentsValue.Length - 1; i >= 0; i--)
            {
                var item = new StringBuilder(DefaultBufferSize);
                item.Append(FormatValueInternal(argumentsValue[i]));
                scriptBuffer.Insert(0, item.ToString());
                scriptBuffer.Insert(0, i == 0 ? string.Empty : ", ");
            }

            scriptBuffer.Insert(0, newExpression.Type.Name + "(");
        }

        /// <summary>
        /// Gets the arguments value.
        /// </summary>
        /// <param name="instance">The main instance.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>The real value of the arguments object.</returns>
        private IEnumerable<object> GetArgumentsValue(object instance, IEnumerable<Expression> arguments)
        {
            List<object> values = new List<object>();
            foreach (var arg in arguments)
            {
                // Argument nodes that are neither constants nor property accesses are passed on as
                // the expression itself.
                object value = arg;
                switch (arg.NodeType)
                {
                    case ExpressionType.Constant:
                        value = ((ConstantExpression)arg).Value;
                        break;
                    case ExpressionType.MemberAccess:
                        var memberInfo = ((MemberExpression)arg).Member as PropertyInfo;
                        if (memberInfo != null)
                        {
                            // A property access in the registered lambda reads that property from
                            // the value being formatted, so x => new T(x.A) uses the current A.
                            value = memberInfo.GetValue(instance, null);
                            Func<object, string> formatFunc;
                            if (arg.Type == typeof(double) && typeFormatterMap.TryGetValue(typeof(double), out formatFunc))
                            {
                                // Double arguments go through the registered double formatter and
                                // are parsed back. This applies the formatter's rounding while
                                // keeping a number, and it throws if the formatter's output is not
                                // an invariant number.
                                value = Convert.ToDouble(formatFunc(value), CultureInfo.InvariantCulture);
                            }
                        }

                        break;
                }

                values.Add(value);
            }

            return values;
        }

        /// <summary>
        /// Invokes the method internal.
        /// </summary>
        /// <param name="variables">The variables.</param>
        /// <param name="assignTo">The assign to.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="useRValueFormatting">If set to <c>true</c>, use non-relational formatting rule to format arguments; otherwise, use the general value object formatting rule to format arguments to support nested invocations.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>The method content.</returns>
        private string InvokeMethodInternal(Dictionary<string, object> variables, string assignTo, IScriptableObject instance, string propertyName, string methodName, bool useRValueFormatting, params object[] arguments)
        {
            var script = this.InvokeMethodInternalNoSemicolon(variables, assignTo, instance, propertyName, methodName, useRValueFormatting, arguments);
            return script;
        }

        /// <summary>
        /// Invokes the method internal.
        /// </summary>
        /// <param name="references">The reference variable list.</param>
        /// <param name="assignTo">The variable name to assign the method call returned value to.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="propertyName">Name of the property, having a value of <c>null</c> if invoking method on the scriptable object itself.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="useRValueFormatting">If set to <c>true</c>, use non-relational formatting rule to format arguments; otherwise, use the general value object formatting rule to format arguments to support nested invocations.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>The method content.</returns>
        private string InvokeMethodInternalNoSemicolon(Dictionary<string, object> references, string assignTo, IScriptableObject instance, string propertyName, string methodName, bool useRValueFormatting, params object[] arguments)
        {
            var methodInvocation = new StringBuilder(DefaultBufferSize);
            if (arguments == null)
            {
                arguments = new object[0];
            }

            if (assignTo != null)
            {
                methodInvocation.AppendFormat("{0} = ", assignTo);
            }

            if (instance != null)
            {
                var instanceRelationStmt = BuildRelationalStatement(instance as IRelationalObject, references);
                methodInvocation.AppendFormat("{0}.", instanceRelationStmt);

                if (propertyName != null)
                {
                    methodInvocation.AppendFormat("{0}.", propertyName);
                }
            }

            methodInvocation.Append(methodName);

            methodInvocation.Append("(");

            for (int i = 0; i < arguments.Length; i++)
            {
                if (i > 0)
                {
                    methodInvocation.Append(", ");
                }

                // Both branches format the same way, so the flag has no effect on the output.
                if (useRValueFormatting)
                {
                    var value = this.FormatRValueInternal(arguments[i], references);
                    methodInvocation.Append(value);
                }
                else
                {
                    var value = this.FormatRValueInternal(arguments[i], references);
                    methodInvocation.Append(value);
                }
            }

            methodInvocation.Append(")");

            return methodInvocation.ToString();
        }

        /// <summary>
        /// Gets the name of the generic type base.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The name of the generic type base.</returns>
        private static string GetGenericTypeBaseName(Type type)
        {
            return type.Name.Split('`')[0];
        }

        /// <summary>
        /// Gets the None reference.
        /// </summary>
        /// <param name="referencedType">Referenced type.</param>
        /// <returns>A python statement for none reference.</returns>
        private static string GetNoneReference(string referencedType)
        {
            string referenceTypeName = GetGenericTypeBaseName(typeof(Reference<>));
            return $"{referenceTypeName}[{referencedType}]({NoneStatement})";
        }

        public string ChangeObservableTableColumn<T>(ObservableTable<T> observableTable, Expression<Action<int>> operation, int index, Dictionary<string, object> variables) where T : new()
        {
            var variablePath = ((IRelationalContainer)observableTable).GetPropertyName();
            var parent = ((IRelationalContainer)observableTable).GetParent() as IScriptableObject;

            if (parent == null)
            {
                return string.Empty;
            }

            // The script method name is taken from the operation expression, and the column index
            // is its only argument.
            var script = BuildMethodCallStatement(variables, parent, variablePath, ExpressionUtilities.GetName(operation), index);

            return script;
        }

        public string ChangeObservableTableElement<T>(ObservableTable<T> observableTable, NotifyTableChangedEventArgs e, Dictionary<string, object> variables) where T : new()
        {
            return ChangeObservableTableElement(typeof(T), observableTable, e, variables);
        }

        public string ChangeObservableTableElement(Type elementType, IList observableTable, NotifyTableChangedEventArgs e, Dictionary<string, object> variables)
        {
            // Only ObservableTable instances are accepted, because the container casts and the
            // row-and-column path depend on them.
            if (!observableTable.GetType().Is(typeof(ObservableTable<>)))
            {
                throw new ArgumentException("It should be an ObservableTable", nameof(observableTable));
            }

            var variablePath = ((IRelationalContainer)observableTable).GetPropertyName();
            var parent = ((IRelationalContainer)observableTable).GetParent() as IScriptableObject;
            if (parent == null)
            {
                return string.Empty;
            }

            // A table cell is addressed as property[row][column].
            var path = string.Format(CultureInfo.InvariantCulture, "{0}[{1}][{2}]", variablePath, e.RowIndex, e.ColumnIndex);
            // The element type's default value is used unless the event carries a list of new
            // items; in that case the first item is used. The element type therefore needs a
            // parameterless constructor.
            var newValue = Activator.CreateInstance(elementType);

            if (e.NewItem is IList list)
            {
                newValue = list[0];
            }

            return ChangeProperty(parent, path, newValue, variables);
        }

        public string ChangeObservableTableRow<T>(
            ObservableTable<T> observableTable,
            NotifyCollectionChangedAction action,
            int rowIndex,
            Dictionary<string, object> variables) where T : new()
        {
            var variablePath = ((IRelationalContainer)observableTable).GetPropertyName();
            var parent = ((IRelationalContainer)observableTable).GetParent() as IScriptableObject;
            if (parent == null)
            {
                return string.Empty;
            }

            switch (action)
            {
                case NotifyCollectionChangedAction.Reset:
                    // A null argument array becomes an empty array inside the builder, so this
                    // writes Clear().
                    return BuildMethodCallStatement(variables, parent, variablePath, "Clear", null);
                case NotifyCollectionChangedAction.Add:
                    return BuildMethodCallStatement(variables, parent, variablePath, "InsertRowAt", rowIndex);
                case NotifyCollectionChangedAction.Remove:
                    return BuildMethodCallStatement(variables, parent, variablePath, "RemoveRowAt", rowIndex);
                default:
                    throw new InvalidOperationException("Invalid operation on ObservableTable.");
            }
        }
    }
}
