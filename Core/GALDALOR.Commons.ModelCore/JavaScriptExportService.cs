/*
 * Turns a graph of scriptable objects into script text through an IScriptBuilder. Export builds
 * the whole script in a StringBuilder, prefixed with a header comment when a product name and
 * version are given, then writes it to the caller's stream. ExportCore runs the preamble hook,
 * WriteObject and the postscript hook, then clears exportedObjects, the list that stops a
 * ScriptableObject being written twice within one export. WriteObject writes an object's
 * declaration and properties, then visits its children, then emits invocations of its exportable
 * methods. Container properties and children call back into WriteObject, so the graph is walked
 * depth-first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace GALDALOR.Commons.ModelCore
{
    public class JavaScriptExportService : IScriptExportService
    {
        private readonly IScriptBuilder scriptBuilder;
        private readonly List<IScriptableObject> exportedObjects;

        public JavaScriptExportService(IScriptBuilder scriptBuilder)
        {
            this.scriptBuilder = scriptBuilder;
            exportedObjects = [];
        }

        #region IScriptExportService implementation

        /// <summary>
        /// Export the specified instance.
        /// </summary>
        /// <param name="instance">Instance.</param>
        /// <param name="stream">Stream.</param>
        /// <param name="productName">Name of the application generating script.</param>
        /// <param name="productVersion">Version of the application generating the script.</param>
        public void Export(IScriptableObject instance, Stream stream, string productName, string productVersion)
        {
            // The final true leaves the stream open, so the caller keeps ownership of it.
            using var writer = new StreamWriter(stream, Encoding.UTF8, 512, true);
            var content = new StringBuilder();
            // The header is written only when both the name and the version are non-empty; it uses
            // local time.
            if (!string.IsNullOrEmpty(productName) && !string.IsNullOrEmpty(productVersion))
            {
                var now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                content.AppendLine($"{scriptBuilder.CommentPrefix} Exported using: {productName} {productVersion} started {now}");
            }

            // No script text reaches the stream until the whole graph has been built in memory.
            ExportCore(instance, content);
            writer.Write(content.ToString());
            writer.Flush();
        }

        #endregion

        /// <summary>
        /// Write script objects.
        /// </summary>
        /// <param name="instance">Object instance.</param>
        /// <param name="writer">Write buffer to write the script into.</param>
        /// <param name="variables">The variables.</param>
        public void WriteObject(IScriptableObject instance, StringBuilder writer, Dictionary<string, object>? variables)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            // Compares by reference. An object reachable both as a child and through a container
            // property is written only once per export. Only ScriptableObject instances are ever
            // added to this list.
            if (exportedObjects.Any(exportedObject => exportedObject == instance))
            {
                return;
            }

            if (instance is ScriptableObject scriptableObject)
            {
                // True means the object was deliberately skipped, so its children and methods are
                // skipped too.
                if (WriteScriptableObject(scriptableObject, writer, variables))
                {
                    return;
                }
            }

            // Runs after the object's own lines, so a child's statements follow its parent's
            // properties. It also runs for relational objects that are not ScriptableObject.
            if (instance is IRelationalObject relationalObject)
            {
                WriteChildrenObjects(relationalObject, writer, variables);
            }

            WriteExportableMethods(instance, writer);
        }

        private void WriteExportableMethods(IScriptableObject instance, StringBuilder writer)
        {
            // Filters by attribute presence first; IsExportable then decides per instance below.
            // GetMethods returns public methods only.
            var scriptableMethods = instance.GetType().GetMethods()
                .Where(m => m.GetCustomAttribute<ExportableMethodAttribute>() != null).ToList();
            if (!scriptableMethods.Any())
            {
                return;
            }

            var sb = new StringBuilder();
            foreach (var scripted in scriptableMethods.Where(m => m.GetCustomAttribute<ExportableMethodAttribute>()?.IsExportable(instance, m) ?? false))
            {
                // The opening comment line is added only before the first qualifying method. With
                // two qualifying methods the output is a comment line, two invocation lines and a
                // closing comment line; with none, nothing is written.
                if (sb.Length == 0)
                {
                    sb.AppendLine(scriptBuilder.CommentPrefix);
                }

                var statement = scriptBuilder.InvokeMethod(null, instance, scripted.Name, null);
                sb.AppendLine(statement);
            }

            if (sb.Length <= 0)
            {
                return;
            }

            sb.AppendLine(scriptBuilder.CommentPrefix);
            writer.Append(sb);
        }

        protected bool WriteScriptableObject(ScriptableObject instance, StringBuilder writer, Dictionary<string, object>? variables)
        {
            // An object attached through an ItemRelation is written only if its parent is
            // scriptable and exports that property. Returning true here also leaves the object out
            // of exportedObjects.
            if (((IRelationalObject)instance).GetParentRelation() is ItemRelation itemRelation)
            {
                if (instance.GetParent() is not IScriptableObject parentScriptable || !parentScriptable.IsPropertyExportableToScript(itemRelation.PropertyName))
                {
                    return true; // early out to prevent a standalone object to be written if the parent is not scriptable or has the property set as not exportable to script
                }
            }

            writer.AppendLine(scriptBuilder.CommentPrefix);
            // This is a copy of the caller's map, or an empty map. It is passed to WriteProperties
            // unless the named branch below replaces it.
            var showVariableNames = variables != null ? new Dictionary<string, object>(variables) : [];
            if (instance.GetParent() != null)
            {
                var parent = (IScriptableObject)instance.GetParent()!;
                var var = ((IScriptableObject)instance).GetVariableName();
                // A named instance gets reference declarations and a create statement. An unnamed
                // one is written as an add to its parent's container, using the caller's
                // variables.
                if (!string.IsNullOrWhiteSpace(var))
                {
                    // Replaces the copied map entirely, so the caller's variables are not carried
                    // into a named instance's property lines.
                    showVariableNames = OBBEBEX.Sigma.ModelCore.ScriptingUtilities.GetReferenceNames([instance, parent]);

                    // Declare the references, except the instance itself which is declared by the create statement.
                    var referencesToDeclare = new Dictionary<string, object>(showVariableNames);
                    // The map is keyed by name. For a map holding the instance and its parent,
                    // only the parent's entry becomes a reference statement, because the create
                    // statement declares the instance.
                    referencesToDeclare.Remove(var);
                    writer.Append(scriptBuilder.BuildReferenceStatements(referencesToDeclare));
                    writer.AppendLine(scriptBuilder.BuildCreateInstanceStatement(instance, parent, showVariableNames));
                }
                else
                {
                    var line = BuildAddObjectToContainerStatement(instance, (IScriptableObject)(instance.GetParent()!), variables);
                    writer.AppendLine(line);
                }
            }
            else
            {
                // Root objects, which have no parent, get no create or add line: they are declared
                // by their path, so that their property lines name them in any workspace.
                writer.Append(scriptBuilder.BuildReferenceStatements(OBBEBEX.Sigma.ModelCore.ScriptingUtilities.GetReferenceNames(instance)));
            }

            // Properties come after the declaration lines so that their statements target a name
            // already declared.
            WriteProperties(instance, writer, showVariableNames);

            // Mark this instance as exported
            exportedObjects.Add(instance);
            // False lets WriteObject go on to the children and the exportable methods.
            return false;
        }

        /// <summary>
        /// Exports the specified object as script.
        /// </summary>
        /// <param name="instance">Instance to export.</param>
        /// <param name="writer">The buffer where the script is written.</param>
        protected virtual void ExportCore(IScriptableObject instance, StringBuilder writer)
        {
            // The preamble and postscript hooks do nothing here; subclasses override them to wrap
            // the object's script.
            WritePreamble(instance, writer);
            WriteObject(instance, writer, null);
            WritePostScript(instance, writer);

            // We have added everything we need to add in the script. Clean up the list of
            // exported objects in this instance to make sure
            // that next export won't behave in a strange way
            exportedObjects.Clear();
        }

        protected virtual void WritePostScript(IScriptableObject instance, StringBuilder writer)
        {
            // noop
        }

        protected virtual void WritePreamble(IScriptableObject instance, StringBuilder writer)
        {
            // noop
        }

        /// <summary>
        /// Starts from the innermost generic argument of the list's type. When that type has an
        /// element type, such as an array, the runtime type of the first item of the first inner
        /// list is used instead, if that inner list is non-empty. An empty outer list yields null.
        /// </summary>
        private static Type? GetElementType(IList list)
        {
            var elementType = list.GetType().GetInnerMostGenericType();
            if (!elementType.HasElementType)
            {
                return elementType;
            }

            if (list.Count > 0)
            {
                if (list[0] is IList {Count: > 0} inner)
                {
                    elementType = inner[0]!.GetType();
                }
            }
            else
            {
                elementType = null;
            }

            return elementType;
        }

        private static IEnumerable<PropertyInfo> GetScriptExportableProperties(IScriptableObject instance)
        {
            // GetRuntimeProperties includes inherited and non-public properties. Each readable
            // property still needs the instance's approval by name.
            return instance.GetType().GetRuntimeProperties().Where(x => x.CanRead && instance.IsPropertyExportableToScript(x.Name));
        }

        /// <summary>
        /// Two properties without dependencies sort by name under the current culture. A property
        /// sorts after one it depends on, and after any property without dependencies. For example,
        /// if B depends on A, comparing B with A returns 1, so A is written first. Two dependent,
        /// unrelated properties compare equal, and List.Sort is unstable, so their relative order
        /// can vary.
        /// </summary>
        private static int CompareProperty(PropertyInfo p1, PropertyInfo p2)
        {
            if (!p1.HasDependencies() && !p2.HasDependencies())
            {
                return string.Compare(p1.Name, p2.Name, StringComparison.CurrentCulture);
            }

            if (p1.IsDependOn(p2))
            {
                return 1;
            }

            if (p1.HasDependencies() && !p2.HasDependencies())
            {
                return 1;
            }

            if (p2.IsDependOn(p1))
            {
                return -1;
            }

            if (p2.HasDependencies() && !p1.HasDependencies())
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// A null matrix writes nothing.
        /// </summary>
        private void WriteMatrix(IMatrix matrix, StringBuilder writer, Dictionary<string, object>? variables)
        {
            if (matrix == null)
            {
                return;
            }

            var sb = new StringBuilder();

            // Matrix is implementing IRelationalContainer, but we cannot have a restriction for that in the interface definition
            if (matrix is not IRelationalContainer containerMatrix)
            {
                throw new InvalidOperationException("The matrix must implement IRelationalContainer");
            }

            // Writes one replace statement per cell in row-major order. A 2 by 3 matrix gives six
            // lines, from (0,0), (0,1), (0,2) through (1,2).
            for (var i = 0; i < matrix.Rows; i++)
            {
                for (var j = 0; j < matrix.Columns; j++)
                {
                    sb.AppendLine(scriptBuilder.BuildCollectionReplaceStatement(variables, containerMatrix, matrix[i, j], [i, j]));
                }
            }

            writer.Append(sb);
        }

        /// <summary>
        /// Writes the line in the script to add an instance to the proper collection
        /// </summary>
        /// <param name="instance">Instance.</param>
        /// <param name="parent">Parent.</param>
        /// <param name="variables">Variables dictionary (needed to lookup variable names of the objects).</param>
        /// <returns>The add object to container.</returns>
        private string BuildAddObjectToContainerStatement(IScriptableObject instance, IScriptableObject parent,
            Dictionary<string, object>? variables)
        {
            // An empty result still becomes a blank line in the caller's AppendLine.
            if (instance is not IRelationalObject relational)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();

            // Ignore objects not attached to a property of the object
            if (relational.GetParentRelation() is not ItemRelation itemRelation)
            {
                return sb.ToString();
            }

            // First throws InvalidOperationException if the parent has no property with that name.
            // The name match is ordinal.
            var propInfo = GetPropertyInfoByName(parent, itemRelation.PropertyName);
            // A property value that is not an IRelationalContainer yields an empty statement.
            if (propInfo.GetValue(parent) is IRelationalContainer col)
            {
                sb.Append(scriptBuilder.BuildCollectionAddStatement(variables, col, instance));
            }

            return sb.ToString();
        }

        private static PropertyInfo GetPropertyInfoByName(object instance, string propertyName)
        {
            return instance.GetType().GetRuntimeProperties().First(x => x.Name.Equals(propertyName));
        }

        private void WriteChildrenObjects(IRelationalObject instance, StringBuilder writer, Dictionary<string, object>? variables)
        {
            // Each child goes through WriteObject, so children already written in this export are
            // skipped there.
            var children = instance.GetChildren().Where(x => x is IScriptableObject);
            foreach (var scriptableObject in children)
            {
                WriteObject((IScriptableObject)scriptableObject, writer, variables);
            }
        }

        /// <summary>
        /// Simple property lines are written during the sorted pass. Matrices, references, other
        /// containers and then RelationalList properties are collected and written afterwards in
        /// that group order, so every simple setter precedes all matrix, reference and collection
        /// lines.
        /// </summary>
        private void WriteProperties(IScriptableObject instance, StringBuilder writer, Dictionary<string, object>? variables)
        {
            var properties = GetScriptExportableProperties(instance).ToList();
            properties.Sort(CompareProperty);

            var matrixes = new List<IMatrix>();
            var references = new Dictionary<string, IReference>();
            var listProperties = new Dictionary<PropertyInfo, IScriptableObject>();
            var containers = new Dictionary<PropertyInfo, IScriptableObject>();

            //// If a property is a IList (IRelationalObjectCollection) we need to enumerate all the items because
            //// the collection might contains other IScriptableObject that needs to be exported
            foreach (var p in properties)
            {
                var value = p.GetValue(instance);

                if (p.PropertyType.Is(typeof(IMatrix)))
                {
                    matrixes.Add((IMatrix)value);
                }
                else if (p.PropertyType.Is(typeof(IReference)))
                {
                    references.Add(p.Name, (IReference)value);
                }
                else if (p.PropertyType.Is(typeof(IRelationalContainer)))
                {
                    // RelationalList properties are held back so they are written after all other
                    // containers.
                    if (p.PropertyType.Is(typeof(RelationalList<>)))
                    {
                        listProperties.Add(p, instance);
                    }
                    else
                    {
                        containers.Add(p, instance);
                    }
                }
                else
                {
                    // Simple setters get a fresh empty variables map rather than the variables
                    // passed in.
                    var line = scriptBuilder.ChangeProperty(instance, p.Name, p.GetValue(instance)!, new Dictionary<string, object>());
                    writer.AppendLine(line);
                }
            }

            foreach (var m in matrixes)
            {
                WriteMatrix(m, writer, variables);
            }

            foreach (var r in references)
            {
                // Each reference is resolved against its owning instance before its deferred
                // setter statement is built.
                r.Value.Resolve(instance as IRelationalObject);
                var line = scriptBuilder.BuildDeferredReferencePropertySetterStatement(instance, r.Key, r.Value, variables);
                writer.AppendLine(line);
            }

            foreach (var c in containers)
            {
                WriteRelationalContainer(c.Value, writer, c.Key, variables);
            }

            foreach (var lp in listProperties)
            {
                WriteRelationalContainer(lp.Value, writer, lp.Key, variables);
            }
        }

        /// <summary>
        /// An ObservableTable is written cell by cell. Property values that are not an IList are
        /// skipped. Collections of IScriptableObject elements are walked item by item, and any
        /// other collection is written as add statements.
        /// </summary>
        private void WriteRelationalContainer(IScriptableObject instance, StringBuilder writer, PropertyInfo property, Dictionary<string, object>? variables)
        {
            if (instance is not IRelationalObject)
            {
                return;
            }

            if (property.PropertyType.Is(typeof(ObservableTable<>)))
            {
                WriteObservableTable(instance, writer, property, variables);
                return;
            }

            if (property.GetValue(instance) is not IList list)
            {
                return;
            }

            if (list.GetType().IsCollectionOfType<IScriptableObject>())
            {
                if (list is {Count: > 0} && property.GetCustomAttribute<AddClearCollectionScriptAttribute>() != null)
                {
                    // The Clear call is emitted before the items only when the collection is
                    // non-empty and the property carries the attribute, so replaying the script
                    // starts from an empty collection.
                    writer.AppendLine(scriptBuilder.InvokeMethod(null, instance, property.Name + ".Clear", variables));
                }

                foreach (var item in list)
                {
                    // Items that are neither scriptable objects nor references produce no output.
                    if (item is IScriptableObject scriptableObject)
                    {
                        WriteObject(scriptableObject, writer, variables);
                    }
                    else if (item is IReference reference)
                    {
                        // References are resolved against the owning instance before they are written.
                        reference.Resolve((IRelationalObject)instance);
                        var line = scriptBuilder.BuildDeferredReferentialListPropertyAddStatement(instance, property.Name, reference, variables);
                        writer.AppendLine(line);
                    }
                }
            }
            else
            {
                WriteNonIScriptableObjectCollection(instance, writer, property, variables);
            }
        }

        /// <summary>
        /// Each row is read as an IList of cells, and each cell becomes one ReplaceElement change
        /// at row i and column j with no old values. A table of 2 rows of 3 cells gives six
        /// statements.
        /// </summary>
        private void WriteObservableTable(IScriptableObject instance, StringBuilder writer, PropertyInfo property, Dictionary<string, object>? variables)
        {
            var list = property.GetValue(instance) as IList;
            var type = GetElementType(list);
            for (var i = 0; i < list.Count; i++)
            {
                var columns = list[i] as IList;
                for (var j = 0; j < columns.Count; j++)
                {
                    var newValues = new List<object> { columns[j] };
                    var line = scriptBuilder.ChangeObservableTableElement(type, list, new NotifyTableChangedEventArgs(property.Name, NotifyTableChangedAction.ReplaceElement, newValues, Enumerable.Empty<object>(), i, j), variables);
                    writer.AppendLine(line);
                }
            }
        }

        private void WriteNonIScriptableObjectCollection(IScriptableObject instance, StringBuilder writer, PropertyInfo property, Dictionary<string, object>? variables)
        {
            // The property value must be both an IRelationalContainer and an IList; otherwise
            // nothing is written.
            if (property.GetValue(instance) is not IRelationalContainer list || list is not IList iList)
            {
                return;
            }

            // The leading comment line is added only when there is at least one item.
            if (iList.Count > 0)
            {
                writer.AppendLine(scriptBuilder.CommentPrefix);
            }

            // Writes one Add statement per item, in list order.
            foreach (var o in iList)
            {
                var line = scriptBuilder.ChangeCollection(list, NotifyCollectionChangedAction.Add, new List<object> { o }, null, iList.Count - 1, 0, variables);
                writer.AppendLine(line);
            }
        }
    }
}
