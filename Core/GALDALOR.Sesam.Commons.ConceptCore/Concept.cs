using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Trace = System.Diagnostics.Trace;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using OBBEBEX.One.Graphics;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using QuantityTypes.Csv;
using static OBBEBEX.Sigma.ModelCore.ScriptingExtensions;
using ChangeNotificationScope = GALDALOR.Commons.ModelCore.ChangeNotificationScope;
using ScriptingExtensions = OBBEBEX.Sigma.ModelCore.ScriptingExtensions;
using ScriptingUtilities = OBBEBEX.Sigma.ModelCore.ScriptingUtilities;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <inheritdoc cref="WorkspaceObject"/>
    /// <summary>
    ///     Represents a base class structure element.
    /// </summary>
    /// <remarks>
    ///     An instance of this class can only belong to a single <see cref="T:GALDALOR.Sesam.Commons.ConceptCore.CompositeConcept" />
    ///     instance.
    /// </remarks>
    public abstract class Concept : WorkspaceObject, IConcept, ILocalizable, IComparable<Concept>, IFileObject, IMergeable<Concept>
    {
        // internal variables.
        private string description;
        private string name;
        private string warning;

        protected Concept()
        {
        }

        /// <summary>
        /// The factory check runs first, so a disallowed type throws before any state changes.
        /// </summary>
        protected Concept(CompositeConcept parent, string name) : base(parent, name)
        {
            if (!CanBeCreated(parent))
                throw new NotSupportedException($"Concept {name} of type {GetType().Name} can not be created");

            Name = name;

            if (null != parent)
            {
                var undoRedoService = parent.GetUndoRedoService();

                // Adding inside an initialization scope keeps the Add itself out of undo and
                // journal history. The NewInstanceUndoRedoAction below records the creation as one
                // step.
                using (new InitializationScope(undoRedoService, parent.GetJournalService()))
                {
                    parent.Add(this);
                }

                var scriptBuilder = parent.GetScriptBuilder();
                var scriptingService = parent.GetScriptingService();
                var journalService = parent.GetJournalService();

                var statements = string.Empty;
                Dictionary<string, object> boundVariables = null;

                if (null != journalService && !journalService.IsSuspended)
                {
                    var context = ScriptingUtilities.GetReferenceNames(parent);
                    var unreferencedContext = scriptingService.RemoveReferencesInContext(context);
                    statements = scriptBuilder.BuildReferenceStatements(unreferencedContext)
                                 + scriptBuilder.BuildCreateInstanceStatement(this, parent, context);

                    // The new name is bound only after the create statement is built, so the
                    // context used for the script refers to this instance by the name just
                    // created.
                    context[name] = this;
                    boundVariables = scriptingService.BindVariables(context);
                }

                if (null != undoRedoService)
                {
                    var undoRedoAction = new NewInstanceUndoRedoAction(
                        parent,
                        parent.Children,
                        this,
                        parent.Children.Count - 1,
                        name,
                        statements,
                        boundVariables
                    );
                    undoRedoService.AddUndoRedoAction(undoRedoAction);
                }
            }
        }

        #region Properties

        /// <summary>
        ///     Gets or sets the description of the concept.
        /// </summary>
        /// <value>
        ///     The description of the concept.
        /// </value>
        /// <remarks>
        ///     A description gives the user a hint on what the concept is used for.
        /// </remarks>
        [Browsable(false)]
        [DefaultValue(null)]
        [DataMember]
        [Scriptable(emitAlways: true)]
        public string Description
        {
            get => description;
            set => SetValue(ref description, value, PropertyChangedFlags.None, nameof(Description));
        }

        /// <summary>
        ///     Gets or sets the name of the concept.
        /// </summary>
        /// <value>
        ///     The name of the concept.
        /// </value>
        [Browsable(false)]
        [DataMember]
        public string Name
        {
            get => name;
            set
            {
                var oldValue = name;
                // An equal value does nothing. The change notification carries the old value,
                // captured before TryRename overwrote the field.
                if (name != value && TryRename(value))
                {
                    RaisePropertyChanged(oldValue, value, nameof(Name));
                }
            }
        }

        /// <summary>
        ///     Gets a value indicating whether this <see cref="T:GALDALOR.Sesam.Commons.ConceptCore.Concept" /> has warning.
        /// </summary>
        /// <value>
        ///     A value indicating whether this <see cref="T:GALDALOR.Sesam.Commons.ConceptCore.Concept" /> has warning.
        /// </value>
        [Browsable(false)]
        [DataMember]
        public bool HasWarning => !string.IsNullOrWhiteSpace(Warning);

        /// <summary>
        ///     Gets the warning.
        /// </summary>
        /// <value>
        ///     The warning.
        /// </value>
        [Browsable(false)]
        [DefaultValue(null)]
        [DataMember]
        public string Warning
        {
            get => warning;
            set => SetPropertyWithAutomaticChangeNotification(ref warning, value);
        }

        #endregion

        #region Validation

        /// <summary>
        /// A name must start with a letter or underscore, followed by letters, digits or
        /// underscores. "_a1" passes and "1a" or "a-b" fails.
        /// </summary>
        private static readonly Regex ValidNameExpression = new Regex("^[a-zA-Z_]+[a-zA-Z_0-9]*$");
        /// <summary>
        /// Only whole-name matches are rejected, so "newItem" is allowed while "new" is not.
        /// </summary>
        private static readonly Regex ReservedWordsExpression = new Regex("^(break|case|catch|continue|debugger|default|delete|do|else|finally|for|function|if|in|instanceof|new|return|switch|this|throw|try|typeof|var|void|while|with|true|false|null|undefined|NaN|abstract|boolean|byte|char|class|const|double|enum|export|extends|final|float|goto|implements|import|int|interface|long|native|package|private|protected|public|short|static|super|synchronized|throws|transient|volatile|let|yield)$");

        #endregion

        #region functions

        /// <inheritdoc />
        /// <summary>
        ///     Determines whether a <see cref="T:GALDALOR.Sesam.Commons.ConceptCore.Concept" /> instance can be deleted.
        /// </summary>
        /// <returns>
        ///     <c>true</c> if this instance can be deleted; otherwise, <c>false</c>.
        /// </returns>
        /// <inheritdoc />
        public virtual bool CanDelete()
        {
            return true;
        }

        /// <inheritdoc />
        /// <summary>
        ///     Determines whether a <see cref="T:GALDALOR.Sesam.Commons.ConceptCore.Concept" /> instance can be renamed.
        /// </summary>
        /// <returns>
        ///     <c>true</c> if this instance can be renamed; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool CanRename()
        {
            return true;
        }

        /// <summary>
        /// Is this element allowed to exist in target.
        /// Defaults to true when not overridden
        /// </summary>
        /// <param name="target">The target structure</param>
        /// <returns>true/false</returns>
        public virtual bool CanBeAddedTo(CompositeConcept target)
        {
            return true;
        }

        /// <summary>
        ///     Gets the concept path.
        /// </summary>
        /// <returns>The concept path.</returns>
        public string GetConceptPath()
        {
            // The path starts at the root, for example "/Root/Group/Beam". A root concept gives
            // "/Root".
            return (GetParent() is null ? string.Empty : GetParent().GetConceptPath()) + "/" + Name;
        }

        /// <summary>
        ///     Get the physical file path that corresponds to a csv file.
        /// </summary>
        /// <param name="fileName">the file name, if null then the concept's name is used</param>
        /// <returns>the physical file</returns>
        public string GetCsvFilePath(string fileName = null)
        {
            // For example, a concept named "Beam" gives "<concept folder>\Beam.csv".
            return GetFilePath((fileName ?? Name) + ".csv");
        }

        /// <summary>
        ///     Get the physical file path that corresponds to a json file.
        /// </summary>
        /// <param name="fileName">the file name, if null then the concept's name is used.</param>
        /// <returns>the file path</returns>
        public string GetJsonFilePath(string fileName = null)
        {
            return GetFilePath((fileName ?? Name) + ".json");
        }

        public string GetExcelFilePath(string fileName = null)
        {
            return GetFilePath((fileName ?? Name) + ".xlsx");
        }

        /// <summary>
        ///     Gets the physical file path.
        /// </summary>
        /// <param name="filename">the file name.</param>
        /// <returns>the physical file path.</returns>
        public string GetFilePath(string filename)
        {
            // ensure that the concept directory is created.
            CreateDirectory();
            return System.IO.Path.Combine(GetPhysicalPath(), filename);
        }

        /// <summary>
        /// Deletes all the files, if any, in the Concept physical directory, identified
        /// and selected by wildcard search pattern.
        /// </summary>
        /// <param name="searchPattern">Wildcard filter for file name matching. Default to everything</param>
        public void DeleteFiles(string searchPattern = "*.*")
        {
            // A missing folder is not an error. Each failed delete is traced and skipped, so some
            // files can remain.
            var dir = this.GetPhysicalPath();
            string[] files;
            try
            {
                if (!Directory.Exists(dir))
                {
                    return;
                }

                files = Directory.GetFiles(dir, searchPattern);
            }
            catch (Exception exception)
            {
                TraceException(exception);
                return;
            }

            foreach (var file in files)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception exception)
                {
                    TraceException(exception);
                }
            }
        }

        /// <summary>
        ///     Get the physical file path that corresponds to a lis file.
        /// </summary>
        /// <param name="fileName">the file name, if null then the concept's name is used</param>
        /// <returns>the physical file</returns>
        public string GetLisFilePath(string fileName = null)
        {
            return GetFilePath((fileName ?? Name) + ".lis");
        }

        /// <summary>
        ///     Gets the parent of the current instance.
        /// </summary>
        /// <returns>The parent of the current instance.</returns>
        public CompositeConcept GetParent()
        {
            return RelationalObjectExtensions.GetParent(this) as CompositeConcept;
        }

        /// <summary>
        ///     Finds the physical path for this concept.
        /// </summary>
        /// <returns>The physical path.</returns>
        public string GetPhysicalPath()
        {
            var workspace = GetWorkspace();
            var workspaceDirectory = workspace?.GetDirectoryName();
            // Without a workspace directory the result is null. Callers such as CreateDirectory
            // then skip their work.
            if (workspaceDirectory is null)
            {
                return null;
            }

            // The root segment is removed by length. For example, with a workspace named "Ws",
            // "/Ws/Group/Item" becomes "\Ws\Group\Item" (with the system's directory separator),
            // loses its first 3 characters, and is trimmed to "Group\Item". This relies on the
            // concept path starting with the workspace name.
            var conceptPath = GetConceptPath().Replace('/', System.IO.Path.DirectorySeparatorChar).Substring(1 + workspace.Name.Length).Trim(System.IO.Path.DirectorySeparatorChar);

            // Defense-in-depth: reject relative path segments and embedded separators
            if (conceptPath.Contains("..") || conceptPath.Contains('~')
                || conceptPath.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
            {
                throw new InvalidOperationException("Path traversal attempt detected");
            }

            return System.IO.Path.Combine(workspaceDirectory, conceptPath);
        }

        /// <summary>
        ///     Returns the short concept path. This function constructs a concept path using the shortest possible names. The
        ///     result depend on the duplication of concept names within the concept tree. If there are both composition that is
        ///     not unique and concepts that are not unique on the concept path, the result will be ambiguous.
        /// </summary>
        /// <returns></returns>
        public string GetShortConceptPath()
        {
            // Unlike GetConceptPath, the root contributes nothing here. "/Root/Group/Beam" becomes
            // "/Group/Beam", and the root itself gives an empty string.
            if (GetParent() != null)
            {
                return GetParent().GetShortConceptPath() + "/" + Name;
            }
            return string.Empty;
        }

        /// <summary>
        ///     Get the physical file path that corresponds to an xml file.
        /// </summary>
        /// <param name="fileName">the file name, if null then the concept's name is used</param>
        /// <returns>the physical file</returns>
        public string GetXmlFilePath(string fileName = null)
        {
            return GetFilePath((fileName ?? Name) + ".xml");
        }

        /// <summary>
        ///     Copy value properties from the specified source.
        ///     The method will call CopyTo on top of the branch with the root from the source object.
        /// </summary>
        /// <param name="target">The parent target to copy to.</param>
        /// <param name="index">The target index.</param>
        public void Copy(CompositeConcept target, int index)
        {
            ((WorkspaceService)GetWorkspaceService()).Copy(this, target, index);
        }
        public Concept MoveTo(CompositeConcept newParent, int index)
        {
            if (GetParent() != newParent)
            {
                return MoveItemToDifferentParent(newParent, index);
            }

            return MoveItemWithingSameParent(newParent, index);
        }

        private Concept MoveItemToDifferentParent(CompositeConcept newParent, int index)
        {
            ArgumentNullException.ThrowIfNull(newParent);
            if (newParent == this) throw new InvalidOperationException("cannot move into itself");

            // Valid indices are 0 to Count inclusive, where Count means appending. The check runs
            // before anything is removed.
            if (index < 0 || index > newParent.Children.Count)
                throw new IndexOutOfRangeException("index is out of range");

            var oldParent = GetParent();
            var conceptParent = GetParent();
            string mangledName = null;

            // Moving into a parent that already has a child with this name takes a suggested
            // unique name instead. The rename is applied inside the same undo scope.
            if (newParent != conceptParent && newParent.Children.Any(c => c.Name == Name))
                mangledName = newParent.SuggestConceptName(Name);

            var journalService = GetJournalService();
            using (var undoRedoScope =
                   BeginInvokeMethodUndoScope(mangledName, this, "MoveTo", newParent, index))
            {
                // The journal is suspended so the individual remove, insert and rename steps are
                // not journaled on their own. The undo scope records a single MoveTo call.
                using (new JournalSuspensionScope(journalService))
                {
                    if (oldParent != null) oldParent.Children.Remove(this);
                    if (index > newParent.Children.Count)
                        index = 0;

                    newParent.Children.Insert(index, this);
                    if (mangledName != null)
                        Name = mangledName;
                }

                // Complete is reached only if no exception was thrown. Disposing the scope without
                // completing it leaves the move unconfirmed.
                undoRedoScope.Complete();
            }

            return this;
        }

        private Concept MoveItemWithingSameParent(CompositeConcept parent, int newIndex)
        {
            if (parent is null)
                throw new ArgumentNullException(nameof(parent));
            if (newIndex < 0)
                throw new IndexOutOfRangeException("index is out of range");
            // An index past the last child wraps to 0 rather than throwing. Only a negative index
            // throws.
            if (newIndex > parent.Children.Count - 1)
                newIndex = 0;

            var oldIndex = parent.Children?.IndexOf(this) ?? 0;
            // Moving to the current position is a no-op, and no undo entry is created.
            if (oldIndex == newIndex) return this;

            using (var undoRedoScope = BeginInvokeMethodUndoScope(null, this, "MoveTo", parent, newIndex))
            {
                using (new JournalSuspensionScope(GetJournalService()))
                {
                    parent.Children?.ChangeIndex(oldIndex, newIndex);
                    parent.RequestUpdate();
                }

                undoRedoScope.Complete();
            }

            return this;
        }

        public override string ToString()
        {
            return Name;
        }

        public void Merge(Concept other)
        {
        }

        public void WaitForResultsToUpdate()
        {
            WaitForUpdate();
        }

        #endregion

        #region Utilities

        /// <summary>
        ///     Suggest a color that contrast all of the specified parameters.
        /// </summary>
        /// <param name="colors">The colors to be evaluated.</param>
        /// <returns>A color with suggested contrast.</returns>
        /// <exception cref="ArgumentNullException">Thrown when colors is null.</exception>
        protected static Color SuggestContrastColor(params Color[] colors)
        {
            var hues = colors.Select(c => c.ToHsv().Hue)
                 .OrderBy(hue => hue)
                 .Select(hue => hue)
                 .Distinct()
                 .ToArray();

            // With zero or one distinct hue the first colour is returned unchanged. An empty array
            // therefore throws on colors[0].
            if (hues.Length <= 1)
                return colors[0];

            double maxDelta = 0;
            var maxIndex = 0;
            for (var i = 0; i < hues.Length; i++)
            {
                // Hue gaps are measured around the colour wheel, treating one full turn as 1. The
                // first hue's predecessor is the last hue minus 1. For hues 0.1, 0.4 and 0.9 the
                // gaps are 0.2, 0.3 and 0.5, so index 2 wins.
                var delta = hues[i] - (i > 0 ? hues[i - 1] : hues[^1] - 1);
                if (delta > maxDelta)
                {
                    maxIndex = i;
                    maxDelta = delta;
                }
            }

            // The result is the middle of the widest gap: (0.9 + 0.4) * 0.5 = 0.65 for the example
            // above. When the widest gap is the wrap-around one, the last hue is shifted down by 1
            // first. For hues 0.6 and 0.7 this gives (0.6 + 0.7 - 1) * 0.5 = 0.15.
            var refHues = maxIndex > 0
                ? (hues[maxIndex] + hues[maxIndex - 1]) * 0.5
                : (hues[maxIndex] + hues[^1] - 1) * 0.5;
            return colors[0].ChangeHue(refHues);
        }

        #endregion

        #region following composition

        /// <summary>
        ///     Occurs when [deleting].
        /// </summary>
        protected override void OnDetaching()
        {
            // Children are notified before this concept's own detaching logic runs.
            DetachingChildren();
            base.OnDetaching();
        }

        /// <inheritdoc />
        /// <summary>
        /// Called when [deleting].
        /// </summary>
        /// <param name="oldParent">The old parent.</param>
        protected override void OnDetachedOverride(IWorkspaceObject oldParent)
        {
            // The message is published through the old parent's workspace because this concept is
            // already detached and can no longer reach one itself.
            oldParent.GetAncestor<WorkspaceBase>()
                     ?.EventAggregator?.Publish(new ConceptDeletedMessage(this, oldParent as IConcept));
            base.OnDetachedOverride(oldParent);
        }
        #region Serialization

        /// <summary>
        ///     Loads the json.
        /// </summary>
        /// <returns>The json.</returns>
        /// <typeparam name="T">Data class.</typeparam>
        /// <param name="fileName">The file name.</param>
        protected T LoadJson<T>(string fileName) where T : class
        {
            // Any failure, including a missing file, is traced and becomes null, so callers cannot
            // tell a missing file from bad content.
            try
            {
                using (var stream = File.OpenRead(fileName))
                {
                    return LoadJson<T>(stream);
                }
            }
            catch (Exception exception)
            {
                TraceException(exception);
                return null;
            }
        }

        /// <summary>
        ///     Loads the json file.
        /// </summary>
        /// <returns>The json.</returns>
        /// <typeparam name="T">Data class.</typeparam>
        /// <param name="stream">The stream object.</param>
        protected T LoadJson<T>(Stream stream) where T : class
        {
            var jsonSerializer = JsonSerializer;
            try
            {
                return jsonSerializer.Deserialize<T>(stream);
            }
            catch (Exception exception)
            {
                TraceException(exception);
                return null;
            }
        }

        /// <summary>
        ///     Saves the json file.
        /// </summary>
        /// <returns>This method will return a value indicating whether the operation was successful or not.</returns>
        /// <param name="fileName">The file name.</param>
        protected bool SaveJson(object data, string fileName)
        {
            // File.Create truncates an existing file. A serialization failure can leave it empty
            // or partial while the method returns false.
            try
            {
                using (var stream = File.Create(fileName))
                {
                    return SaveJson(data, stream);
                }
            }
            catch (Exception exception)
            {
                TraceException(exception);
                return false;
            }
        }

        /// <summary>
        ///     Saves the json file.
        /// </summary>
        /// <returns>This method will return a value indicating whether the operation was successful or not.</returns>
        /// <param name="data">The data.</param>
        /// <param name="stream">The stream.</param>
        protected bool SaveJson(object data, Stream stream)
        {
            var serializer = JsonSerializer;
            try
            {
                serializer.Serialize(stream, data, JsonSerializationMode.Basic);
                return true;
            }
            catch (Exception exception)
            {
                TraceException(exception);
                return false;
            }
        }

        #endregion
        #endregion

        #region Helpers

        /// <summary>
        ///     Creates a plottable container.
        /// </summary>
        /// <param name="localizationKey">The localization key.</param>
        /// <param name="items">The items.</param>
        /// <param name="canPlot">Should this be plotted.</param>
        /// <returns>
        ///     A plottable container.
        /// </returns>
        protected DataSource CreateDataSource(object localizationKey, IList items, bool canPlot = false)
        {
            return new DataSource
            {
                Items = items,
                Name = localizationKey.ToString(),
                Title = this.GetLocalizedString(localizationKey),
                CanPlot = canPlot
            };
        }

        /// <summary>
        ///     Create a directory for the concept.
        /// </summary>
        protected void CreateDirectory()
        {
            var path = GetPhysicalPath();
            if (path != null && !Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        protected override string GetVariableName()
        {
            return name;
        }
        /// <summary>
        /// Actions to be performed when name changed.
        /// If you override, it is important that you can handle the situation when
        /// a concept is first created.
        /// </summary>
        /// <remarks>
        /// Currently, it only renames files and folders.
        /// </remarks>
        /// <param name="oldName"></param>
        /// <param name="newName"></param>
        protected virtual void OnNameChanged(string oldName, string newName)
        {
            RenamePhysicalFolder(oldName, newName);
        }

        /// <summary>
        ///     Render the plot if there is a subscriber for RenderRequested event
        /// </summary>
        /// <param name="isChildRequest">is a child model requesting rendering?</param>
        protected override void RaiseRenderRequest(bool isChildRequest = false)
        {
            if (this is IRenderable && AreServicesInitialized())
            {
                RenderingService.RequestRendering(new RenderRequestMessage(this, isChildRequest));
            }
        }
        #endregion

        #region save result files

        /// <summary>
        /// Save data to Csv file
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataset"></param>
        /// <param name="filePath"></param>
        protected void SaveCsv<T>(IEnumerable<T> dataset, string filePath = null)
        {
            filePath ??= GetCsvFilePath();
            using (var writer = new StreamWriter(filePath))
            {
                // The invariant culture keeps the number format independent of the user's locale.
                // Write errors propagate to the caller.
                QuantityTypes.Csv.Csv.Save(dataset, writer, CultureInfo.InvariantCulture);

            }
        }

        protected void SaveExcel<T>(IEnumerable<T> dataset, string filePath = null)
        {
            filePath ??= GetExcelFilePath();
        }

        #endregion

        #region suggestions

        /// <summary>
        ///     Suggest a color that contrast to the siblings.
        /// </summary>
        /// <typeparam name="T">The (common) type of the siblings.</typeparam>
        /// <param name="parent">The parent.</param>
        /// <param name="colors">The colors to be evaluated.</param>
        /// <returns>A sugggested color.</returns>
        protected Color SuggestColor<T>(CompositeConcept parent, params Color[] colors) where T : class, IColorable
        {
            if (GetParent() == null && parent == null)
            {
                throw new InvalidOperationException("A parent should be assigned.");
            }

            // This concept's own parent takes precedence over the argument. FindAll includes the
            // parent itself when it is a T.
            var currentColors = (GetParent() ?? parent).FindAll<T>().Select(child => child.Color).ToArray();
            // The first candidate colour not used by any sibling wins. A contrasting hue is
            // computed only when every candidate is taken.
            foreach (var color in colors)
            {
                if (!currentColors.Contains(color))
                    return color;
            }

            return SuggestContrastColor(currentColors);
        }

        #endregion

        #region Events

        #region Validation

        protected override void ValidateVariableName(ScriptableObject parent, string newName)
        {
            base.ValidateVariableName(parent, name);
            ValidateNameWithUniqueNameRule((CompositeConcept)parent, newName);
            ValidateNewName(newName);
        }

        #endregion

        #region Write execution context to xml file

        protected void WriteExecutionContext<T>(T context, string fileName = null)
        {
            try
            {
                // FileMode.Create overwrites any earlier context file with the same name.
                using (var stream = new FileStream(GetXmlFilePath(fileName), FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    WriteExecutionContext(context, stream);
                }
            }
            catch (Exception exception)
            {
                TraceException(exception);
                throw;
            }
        }

        protected void WriteExecutionContext<T>(T context, Stream stream)
        {
            var settings = new XmlWriterSettings { Indent = true };
            using (var writer = System.Xml.XmlWriter.Create(stream, settings))
            {
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(writer, context);
            }
        }

        protected InitializationScope BeginInitialization()
        {
            // Requires an attached parent, because a null parent throws here.
            var workspace = GetParent().GetWorkspace();
            var undoRedoService = ((IWorkspace)workspace).GetUndoRedoService();
            var journalService = ((IWorkspace)workspace).GetJournalService();
            return new InitializationScope(undoRedoService, journalService);
        }

        #endregion

        #region Preferences

        /// <summary>
        ///     Gets the preference.
        /// </summary>
        /// <typeparam name="T">The expected value type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The value.</returns>
        protected T GetPreference<T>(object key, T defaultValue)
        {
            return PreferencesService.Get(key, defaultValue);
        }

        #endregion
        /// <summary>An undo scope that records a call of the calling method on this concept.</summary>
        protected UndoTransactionScope BeginInvokeMethodUndoScope(object[] parameters = null, [System.Runtime.CompilerServices.CallerMemberName] string callerMethodName = null)
        {
            return BeginInvokeMethodUndoScope(null, this, callerMethodName, parameters ?? Array.Empty<object>());
        }

        protected UndoTransactionScope BeginInvokeMethodUndoScope(string assignTo, IScriptableObject instance,
            string methodName, params object[] arguments)
        {
            return GetWorkspaceService()?.BeginInvokeMethodUndoScope(assignTo, instance, methodName, arguments);
        }

        #endregion

        #region Validation methods

        private void ValidateNameWithUniqueNameRule(CompositeConcept parent, string newName)
        {
            // With no parent or no name there is nothing to collide with.
            if (parent == null || newName == null)
            {
                return;
            }

            // Uniqueness is case-sensitive and ignores this instance, so a concept can keep its
            // own name.
            if (parent.Children.Any(child => child != this && child.Name == newName))
            {
                throw new ConceptExistsException(parent, newName,
                    parent.GetLocalizedString<Concept>(LocalizationKeys.ConceptNameExists));
            }
        }

        enum LocalizationKeys
        {
            ConceptNameCannotBeEmpty,
            ConceptNameContainsInvalidCharacters,
            ConceptNameContainsReservedWord,
            ConceptNameExists,
        }

        #region Execute undo scope

        public void ExecuteWithUndoScope(System.Action action, string methodName = null)
        {
            ArgumentNullException.ThrowIfNull(action);
            if (methodName == null)
                methodName = action.Method.Name;

            try
            {
                // If the action throws, the scope is disposed without Complete. The exception is
                // traced and swallowed, so the caller sees no error.
                using var scope = BeginInvokeMethodUndoScope(null, this, methodName);
                action();
                scope.Complete();
            }
            catch (Exception e)
            {
                TraceException(e);
            }
        }
        public void ExecuteWithUndoRedoSuspend(System.Action action)
        {
            ArgumentNullException.ThrowIfNull(action);
            
            // BeginSuspend and EndSuspend are paired through finally, so undo recording resumes
            // even if the action throws. The exception is only written to the trace.
            var undoRedoService = GetUndoRedoService();
            undoRedoService?.BeginSuspend();

            try
            {
                action();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
            finally
            {
                undoRedoService?.EndSuspend();
            }
        }
        #endregion

        /// <summary>
        /// Execute action with change notifications suspended to prevent updates during batch operations.
        /// </summary>
        /// <param name="action">Action to execute</param>
        protected void ExecuteWithChangeNotificationSuspended(System.Action action)
        {
            if (action == null) return;

            var workspace = GetWorkspace();
            // Without a workspace the action is not run at all.
            if (workspace == null) return;

            using (ChangeNotificationScope.Begin((ChangeNotificationService)workspace.GetChangeNotificationService(), true))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    TraceException(e);
                }
            }
        }
        #endregion

        #region convert

        /// <summary>
        /// Update parent with this model
        /// </summary>
        public void RequestParentUpdate()
        {
            GetParent()?.RequestUpdate();
        }
        #endregion

        #region Methods

        private void DetachingChildren()
        {
            foreach (var child in GetChildren().OfType<IWorkspaceObject>())
            {
                child.OnDetaching();
            }
        }
        protected void RenamePhysicalFolder(string oldName, string newName, bool reNameFiles = true)
        {
            var workspace = GetWorkspace();
            // Nothing is moved when there is no workspace folder or no previous name, which is the
            // case when a concept is first named during construction.
            if (workspace == null || workspace.GetDirectoryName() == null || oldName == null)
                return;

            var parent = GetParent();
            // The old location is rebuilt from the parent's path plus the old name, using the same
            // root-stripping as GetPhysicalPath, because this concept's own path already reflects
            // the new name.
            var oldConceptPath = System.IO.Path.Combine(parent?.GetConceptPath().Replace('/', '\\') ?? workspace.Name, oldName).Substring(
                1 + workspace.Name.Length).Trim('\\');
            var oldPhysicalPath = System.IO.Path.Combine(workspace.GetDirectoryName(), oldConceptPath);
            var newPhysicalPath = GetPhysicalPath();

            try
            {
                // A concept that never created its folder has nothing to move.
                if (!Directory.Exists(oldPhysicalPath))
                    return;

                Directory.Move(oldPhysicalPath, newPhysicalPath);

                if (!reNameFiles)
                    return;

                foreach (var file in Directory.GetFiles(newPhysicalPath))
                {
                    var fileName = System.IO.Path.GetFileName(file);
                    // Every occurrence of the old name in a file name is replaced. For example,
                    // renaming "Beam" to "Girder" turns "Beam.csv" into "Girder.csv" and
                    // "BeamBeam.lis" into "GirderGirder.lis".
                    var newFilePath = System.IO.Path.Combine(newPhysicalPath, fileName.Replace(oldName, newName));
                    File.Move(file, newFilePath);
                }
            }
            catch (Exception exception)
            {
                TraceException(exception);
            }
        }

        private void ValidateNameWithCharacterRule(string newName)
        {
            if (!ValidNameExpression.IsMatch(newName))
            {
                throw new ConceptException(
                    this.GetLocalizedString<Concept>(LocalizationKeys.ConceptNameContainsInvalidCharacters));
            }
        }

        private void ValidateNameWithJavaScriptNamingRule(string newName)
        {
            if (ReservedWordsExpression.IsMatch(newName))
            {
                throw new ConceptException(
                    this.GetLocalizedString<Concept>(LocalizationKeys.ConceptNameContainsReservedWord));
            }

            var scriptService = GetScriptingService() as ScriptingService;
            // Names equal to a type known to the scripting service are rejected too, using exact
            // case-sensitive comparison.
            if (scriptService != null && scriptService.KnownTypes.Any(type => string.Equals(type.Name, newName)))
            {
                throw new ConceptException(
                    this.GetLocalizedString<Concept>(LocalizationKeys.ConceptNameContainsReservedWord));
            }
        }

        private void ValidateNameWithNotEmptyRule(string newName)
        {
            if (string.IsNullOrWhiteSpace(newName))
            {
                throw new ConceptException(
                    this.GetLocalizedString<Concept>(LocalizationKeys.ConceptNameCannotBeEmpty));
            }
        }

        private void ValidateNewName(string newName)
        {
            // The empty check must come first. The regex would throw on a null name instead of
            // giving the localized message.
            ValidateNameWithNotEmptyRule(newName);
            ValidateNameWithCharacterRule(newName);
            ValidateNameWithJavaScriptNamingRule(newName);
        }

        /// <summary>
        /// Rename this Concept.
        /// </summary>
        /// <param name="newName">the new name</param>
        /// <returns>true in success</returns>
        private bool TryRename(string newName)
        {
            // The old name is captured before the field changes, because OnNameChanged needs both
            // names to locate and move the folder.
            var oldName = name;
            var undoRedoService = GetUndoRedoService();
            var scriptingService = GetScriptingService();
            var scriptBuilder = GetScriptBuilder();
            var journalService = GetJournalService();
            // Validation and undo recording only happen for a user rename. While an undo or redo
            // is being replayed, or when no undo service is present, the name is assigned with no
            // checks at all.
            if (undoRedoService is not null && !undoRedoService.IsInUndoScope && !undoRedoService.IsInRedoScope)
            {
                // Validation runs before the field changes. A rejected name throws through the
                // Name setter and leaves the name and folder untouched.
                ValidateNewName(newName);
                ValidateNameWithUniqueNameRule(GetParent(), newName);
                // Create undo/redo part
                var context = ScriptingUtilities.GetReferenceNames(this);
                var unreferencedContext = scriptingService.RemoveReferencesInContext(context);
                // The new name is removed before reference statements are built, so no reference
                // is emitted for a variable the rename itself is about to define. It is bound to
                // this instance just below.
                unreferencedContext.Remove(newName);
                var references = scriptBuilder.BuildReferenceStatements(unreferencedContext);
                context[newName] = this;

                var statements = string.Empty;
                Dictionary<string, object> boundVariables = null;

                // Script text and variable bindings are recorded only while the journal is active.
                // Otherwise the undo action carries an empty statement and null bindings.
                if (null != journalService && !journalService.IsSuspended)
                {
                    statements = references + scriptBuilder.BuildRenameInstanceStatement(this, newName, context);
                    boundVariables = scriptingService.BindVariables(context);
                }

                undoRedoService.AddUndoRedoAction(new RenameUndoRedoAction(this, oldName, newName, statements, boundVariables));
            }

            // The field must be set before OnNameChanged. RenamePhysicalFolder takes its
            // destination from GetPhysicalPath, which is built from the current name.
            name = newName;
            OnNameChanged(oldName, newName);
            this.SetRootModified();
            // Always true. Failure is signalled only by the validation exceptions above.
            return true;
        }
        #endregion

        /// <summary>
        /// Determine if this type can be created on the parent. This is checking based on type and the factory set on the model tree.
        /// The default factory returns always true, so the developer settings override it.
        /// </summary>
        /// <param name="parent">The eventual parent.</param>
        /// <returns></returns>
        private bool CanBeCreated(CompositeConcept parent)
        {
            // A missing parent or factory means creation is allowed.
            var factory = parent?.GetObjectFactory();
            return factory?.CanCreate(this.GetType()) ?? true;
        }
        #region sorting

        public int CompareTo(Concept other)
        {
            // Ordinal, case-sensitive ordering. A null argument throws.
            return string.CompareOrdinal(Name, other.Name);
        }
        #endregion
        #region Find methods
        public T Find<T>(string conceptPath)
            where T : IRelationalObject
        {
            var node = Find(conceptPath);
            if (node != null && node is T)
            {
                return (T)node;
            }
            return default(T);
        }

        /// <summary>
        /// Finds the concept node instance by the concept path. The concept path is defined like this: [0].Level1Name.Level2Child"].
        /// The navigation always starts from this node. When using "/" as first character the path is absolute and it is evaluated from the root of the model. 
        /// </summary>
        /// <param name="conceptPath">The concept path.</param>
        /// <returns>The Concept instance.</returns>
        /// <remarks>
        /// This can be used like this:
        /// var structure = structureGroup.Find<CompositeStructureBase>(/ModelRootNode/MyStructGroup/MyStructure);
        /// 
        /// or if the active node is a child of MyStructure: structure = Find<CompositeStructureBase>("../MyStructure"]);
        /// </remarks>
        public override IRelationalObject Find(string conceptPath)
        {
            if (string.IsNullOrWhiteSpace(conceptPath))
            {
                return this;
            }

            // A relative path is walked from this node. Any empty segment throws below, so "A//B"
            // and a trailing "A/" throw, while an empty or whitespace-only path returns this node.
            var splitNames = conceptPath.Split('/');
            Concept resultObject = this;

            // An absolute path such as "/Root/A/B" splits into "", "Root", "A", "B". The second
            // segment must equal the root's own name, or the lookup returns null. The first two
            // segments are then dropped, so the walk starts at the root with "A".
            if (conceptPath[0] == '/')
            {
                // ajust the starting node to root
                resultObject = GetRoot() as Concept;
                if (resultObject == null)
                    return null;
                if (splitNames[1] != resultObject.Name)
                    return null;

                splitNames = splitNames.Skip(2).ToArray();
            }
            foreach (var conceptName in splitNames)
            {
                if (resultObject == null)
                {
                    return null;
                }

                switch (conceptName)
                {
                    case ".":
                        break;
                    // An empty segment is a syntax error, not "stay here". Only "." means the
                    // current node.
                    case "":

                        throw new InvalidOperationException("Invalid concept path syntax with empty concept name.");
                    case "..":
                        resultObject = resultObject.GetParent();
                        break;
                    // Only a composite can hold children, and names are matched by exact,
                    // case-sensitive comparison. A miss makes the result null, and the next
                    // segment then returns null.
                    default:
                        var parentConcept = resultObject as CompositeConcept;
                        resultObject = parentConcept?.Children.FirstOrDefault(c => c.Name == conceptName);
                        break;
                }
            }
            return resultObject;
        }

        /// <summary>
        /// Breadth-first search: the first match in level order is returned, so a shallow match
        /// wins over a deeper one. includeChildren stops the descent below a composite but does not
        /// exclude the composite itself. Null children are skipped.
        /// </summary>
        public Concept Find(Predicate<Concept> predicate, Predicate<CompositeConcept> includeChildren = null)
        {
            if (predicate is null)
                throw new ArgumentNullException(nameof(predicate));

            var queue = new Queue<Concept>();
            queue.Enqueue(this);

            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (current is not null)
                {
                    if (predicate(current))
                    {
                        return current;
                    }

                    if (current is CompositeConcept compositeConcept)
                    {
                        if (includeChildren is null || includeChildren(compositeConcept))
                        {
                            foreach (var child in compositeConcept.Children)
                            {
                                queue.Enqueue(child);
                            }
                        }
                    }
                }
            }

            return null;
        }

        public IEnumerable<Concept> FindAll()
        {
            return FindAll(_ => true);
        }

        public IEnumerable<TConcept> FindAll<TConcept>(Predicate<CompositeConcept> includeChildren = null)
            where TConcept : class
        {
            return FindAll(typeof(TConcept), includeChildren).Cast<TConcept>();
        }

        public IEnumerable<Concept> FindAll(Type conceptType, Predicate<CompositeConcept> includeChildren = null)
        {
            return FindAll(conceptType.IsInstanceOfType, includeChildren);
        }

        public IEnumerable<Concept> FindAll(Predicate<Concept> predicate, Predicate<CompositeConcept> includeChildren = null)
        {
            ArgumentNullException.ThrowIfNull(predicate);

            return FindAllInternalPreorderDepthFirst(predicate, includeChildren);
        }

        public T FindFirst<T>(Predicate<CompositeConcept> includeChildren = null) where T : Concept
        {
            return Find(c => c is T, includeChildren) as T;
        }

        public TParent FindParent<TParent>() where TParent : Concept
        {
            return FindParent(typeof(TParent), false) as TParent;
        }

        public IEnumerable<CompositeConcept> FindParents(bool includeThisConcept)
        {
            // The results run from nearest to farthest. This concept is included only when asked
            // and only if it is a composite.
            if (includeThisConcept && this is CompositeConcept)
                yield return this as CompositeConcept;

            var parent = GetParent();
            while (parent != null)
            {
                yield return parent;
                parent = parent.GetParent();
            }
        }
        #endregion

        #region private Methods
        /// <summary>
        /// Breadth-first like Find, but it visits every node with no pruning and runs the action on
        /// each node of type T, including this one.
        /// </summary>
        public void ForAll<T>(System.Action<T> action) where T : class
        {
            if (action is null)
                throw new ArgumentNullException(nameof(action));

            var targetType = typeof(T);

            var queue = new Queue<Concept>();
            queue.Enqueue(this);

            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (current is not null)
                {
                    if (targetType.IsInstanceOfType(current))
                    {
                        action(current as T);
                    }

                    if (current is CompositeConcept compositeConcept)
                    {
                        foreach (var child in compositeConcept.Children)
                        {
                            queue.Enqueue(child);
                        }
                    }
                }
            }
        }
        protected Concept FindParent(Type parentType, bool includeThisConcept)
        {
            // The search for the nearest ancestor of the given type starts at this concept only
            // when includeThisConcept is set.
            var parent = includeThisConcept ? this : GetParent();
            while (parent != null)
            {
                if (parentType.IsInstanceOfType(parent))
                    return parent;
                parent = parent.GetParent();
            }

            return null;
        }

        /// <summary>
        /// The walk is lazy. Changing Children while the result is being enumerated affects the
        /// live enumerators on the stack.
        /// </summary>
        private IEnumerable<Concept> FindAllInternalPreorderDepthFirst(Predicate<Concept> predicate, Predicate<CompositeConcept> includeChildren = null)
        {
            Stack<IEnumerator<Concept>> stack = new Stack<IEnumerator<Concept>>();
            var current = GetSingleEnumerator();
            stack.Push(current);
            while (stack.Count > 0)
            {
                // Current is read before MoveNext. A fresh enumerator's Current is its default,
                // null, which is skipped below. The element produced by a MoveNext is therefore
                // handled on the next pass, and the last element of an exhausted enumerator is
                // still handled on the pass that pops it.
                var next = stack.Peek();
                var nextConcept = next.Current;
                if (!next.MoveNext())
                {
                    stack.Pop();
                }
                if (nextConcept is not null)
                {
                    if (predicate(nextConcept))
                    {
                        yield return nextConcept;
                    }

                    // The child enumerator is pushed after the parent's enumerator has already
                    // advanced. All descendants are therefore yielded before the next sibling,
                    // giving pre-order depth-first. includeChildren prunes whole subtrees, but the
                    // composite itself is still tested against the predicate.
                    if (nextConcept is CompositeConcept compositeConcept && compositeConcept.Children.Count > 0)
                    {
                        if (includeChildren is null || includeChildren(compositeConcept))
                        {
                            stack.Push(compositeConcept.Children.GetEnumerator());
                        }
                    }
                }

            }
        }
        #endregion

        private IEnumerator<Concept> GetSingleEnumerator()
        {
            yield return this;
        }

        #region private properties
        [Browsable(false)]
        [XmlIgnore]
        ILocalizationService ILocalizable.LocalizationService => LocalizationService;

        #endregion

        #region protected properties
        [Browsable(false)]
        [XmlIgnore]
        protected IBackgroundWorkerService BackgroundWorkerService => GetBackgroundWorkerService();

        [Browsable(false)]
        [XmlIgnore]
        protected IEventAggregator EventAggregator => GetEventAggregator();

        [Browsable(false)]
        [XmlIgnore]
        protected IMessageBoxService MessageBoxService => GetMessageBoxService();

        [Browsable(false)]
        [XmlIgnore]
        protected IJsonSerializer JsonSerializer => GetJsonSerializer();

        [Browsable(false)]
        [XmlIgnore]
        protected ISaveFileDialogService SaveFileDialogService => GetSaveFileDialogService();

        [Browsable(false)]
        [XmlIgnore]
        protected ILocalizationService LocalizationService => GetLocalizationService();

        [Browsable(false)]
        [XmlIgnore]
        protected IPlotExportService PlotExportService => GetPlotExportService();

        [Browsable(false)]
        [XmlIgnore]
        protected IVisualizationService VisualizationService => GetVisualizationService();

        [Browsable(false)]
        [XmlIgnore]
        protected IPreferencesService PreferencesService => GetPreferencesService();

        [Browsable(false)]
        [XmlIgnore]
        protected ITelemetryLogger TelemetryLogger => GetTelemetryLogger();

        [Browsable(false)]
        [XmlIgnore]
        protected IApplicationPreferences ApplicationPreferences => GetApplicationPreferences();

        [Browsable(false)]
        [XmlIgnore]
        protected IApplicationConstants ApplicationConstants => GetApplicationConstants();

        [Browsable(false)]
        [XmlIgnore]
        protected IScriptingService ScriptingService => GetScriptingService();

        [Browsable(false)]
        [XmlIgnore]
        protected ITaskExecutionService TaskExecutionService => GetTaskExecutionService();

        /// <summary>
        ///     Gets the underlying <see cref="IRenderingService" /> for this concept.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        protected IRenderingService RenderingService => GetRenderingService();

        #endregion

        /// <summary>
        /// Begins a transaction for model changes with automatic change notification.
        /// </summary>
        /// <param name="scriptCommand">Optional script command to record.</param>
        /// <returns>Transaction that should be committed with Commit() or rolled back with Rollback()</returns>
        public ModelTransaction BeginTransaction(string scriptCommand = null)
        {
            return new ModelTransaction(GetUndoRedoService(), GetChangeNotificationService() as IChangeNotificationServiceControl, GetRenderingService(), scriptCommand);
        }

        /// <summary>
        /// Begins a buffered transaction that queues model updates and processes them after a configured delay.
        /// Useful for batch operations to avoid excessive computation while building model state.
        /// </summary>
        /// <param name="maxUpdateWaitTime">Optional maximum wait time for updates. Defaults to app configuration (BufferedModelTransactionWaitTime).</param>
        /// <param name="scriptCommand">Optional script command to record for the transaction.</param>
        /// <param name="oldVariableBindings">Optional original variable bindings to restore on rollback.</param>
        /// <returns>BufferedModelTransaction instance that automatically processes updates on Dispose.</returns>
        public BufferedModelTransaction BeginBufferedTransaction(int? maxUpdateWaitTime = default, 
            string scriptCommand = null,
            Dictionary<string, object> oldVariableBindings = null)
        {
            return new BufferedModelTransaction(GetUndoRedoService(), GetChangeNotificationService() as IChangeNotificationServiceControl, GetRenderingService(), maxUpdateWaitTime, scriptCommand, oldVariableBindings);
        }

        #region Service Getters
        protected virtual IBackgroundWorkerService GetBackgroundWorkerService()
        {
            return GetWorkspace()?.BackgroundWorkerService;
        }
        protected virtual IJsonSerializer GetJsonSerializer()
        {
            return GetWorkspace()?.JsonSerializer;
        }

        protected virtual ISaveFileDialogService GetSaveFileDialogService()
        {
            return GetWorkspace()?.SaveFileDialogService;
        }

        protected virtual ILocalizationService GetLocalizationService()
        {
            return GetWorkspace()?.LocalizationService;
        }

        protected virtual IPlotExportService GetPlotExportService()
        {
            return GetWorkspace()?.PlotExportService;
        }

        protected virtual IVisualizationService GetVisualizationService()
        {
            return GetWorkspace()?.VisualizationService;
        }

        /// <summary>
        /// Gets the preferences service.
        /// </summary>
        public virtual IPreferencesService GetPreferencesService()
        {
            return GetWorkspace()?.PreferencesService;
        }

        public virtual ITelemetryLogger GetTelemetryLogger()
        {
            return GetWorkspace()?.TelemetryLogger;
        }

        protected virtual IApplicationPreferences GetApplicationPreferences()
        {
            return GetWorkspace()?.ApplicationPreferences;
        }

        public virtual IApplicationConstants GetApplicationConstants()
        {
            return GetWorkspace()?.ApplicationConstants;
        }

        public virtual ITaskExecutionService GetTaskExecutionService()
        {
            return GetWorkspace()?.TaskExecutionService;
        }

        public virtual IWorkspaceService GetWorkspaceService()
        {
            return GetWorkspace()?.GetWorkspaceService();
        }

        public virtual IObjectFactory GetObjectFactory()
        {
            return GetWorkspace()?.GetObjectFactory();
        }

        protected virtual IRenderingService GetRenderingService()
        {
            return GetWorkspace()?.RenderingService;
        }
        protected virtual IProcessService GetProcessService()
        {
            return GetWorkspace()?.GetProcessService();
        }


        #endregion
    }
}
