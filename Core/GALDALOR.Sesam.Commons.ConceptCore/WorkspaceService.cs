/*
 * Manages the life cycle of the one workspace held in currentWorkspace: creating it (empty, or
 * from an XML template given fresh ids), opening it from disk, saving it as XML plus a timestamped
 * clean script, archiving it and closing it. Create and Open close any open workspace first. While
 * LockWorkspaces is true, a .lock file beside the workspace file is held open with no sharing, so
 * no other opener can use it. Opening and creating finish the same way: set the file name,
 * initialize the workspace with the service configuration, set the scripting language, bind
 * variables, open the journal, attach undo/redo, then publish Opened and WorkspaceLoaded. Concept
 * edits (create, delete, copy, paste, template import and export) run inside undo transaction
 * scopes that carry the script for the step. Copied or pasted concepts get new Guids, and their
 * internal references are remapped to match.
 */
using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;
using System.Diagnostics;
using Trace = System.Diagnostics.Trace;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using OBBEBEX.One.Geometry;
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore.Logging;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;
using OBBEBEX.Sigma.ConceptCore.ViewSettings;
using OBBEBEX.Sigma.ConceptCore.ViewSettings.Messages;
using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public class WorkspaceService : IWorkspaceService, ILocalizable
{
    /// <summary>
    /// Name of the dependency list that StoreDependencies writes beside each saved workspace file
    /// and that ReadDependencies reads back from the workspace or template folder.
    /// </summary>
    private const string DependenciesFile = "dependencies.json";
    /// <summary>
    /// Journal and clean-script extensions; journalFileExtension switches between them according to
    /// the workspace's scripting language.
    /// </summary>
    private const string JournalFileExtensionJavaScript = ".js";
    private const string JournalFileExtensionPython = ".py";

    private readonly IArchivingService archivingService;
    private readonly IApplicationPreferences applicationPreferences;
    private readonly IApplicationService applicationService;
    private readonly IClipboardService clipboardService;
    private readonly IEntitlementService iEntitlementService;
    private readonly IProcessService processService;
    private readonly IApplicationConstants applicationConstants;
    private readonly IBackgroundWorkerService backgroundWorkerService;
    private readonly IChangeNotificationService changeNotificationService;
    private readonly IContainerFacade containerFacade;
    private readonly IDependencyManager dependencyManager;
    /// <summary>
    /// Maps an upper-cased file extension to the concept type that handles files dropped with that
    /// extension. RegisterDropTypes fills it, and the first registration for an extension wins.
    /// </summary>
    private readonly Dictionary<string, Type?> dropTypes = [];

    private readonly IEventAggregator eventAggregator;
    private readonly IExceptionHandler exceptionHandler;
    private readonly IExceptionService exceptionService;
    private readonly IExtensionService extensionService;
    private readonly IJournalService journalService;
    private readonly IJsonSerializer jsonSerializer;
    private readonly ILocalizationService localizationService;
    private readonly IMessageBoxService messageBoxService;
    private readonly IObjectFactory objectFactory;
    private readonly IOpenFileDialogService openFileDialogService;
    private readonly IOutputService outputService;

    private readonly IPlotExportService plotExportService;

    private readonly IVisualizationService visualizationService;
    private readonly IRenderingService renderingService;
    private readonly IPreferencesService preferencesService;
    private readonly IRecentWorkspacesService recentWorkspacesService;
    private readonly ISaveFileDialogService saveFileDialogService;
    private readonly IScriptBuilder scriptBuilder;
    private readonly IScriptingService scriptingService;
    private readonly ISerializationService serializationService;
    private readonly ITaskExecutionService taskExecutionService;
    private readonly ITelemetryLogger telemetryLogger;
    private readonly IUndoRedoService undoRedoService;
    private readonly IScriptExportService javaScriptExportService;
    /// <summary>
    /// Reads and writes concepts on the system clipboard. It is built in the constructor because it
    /// needs a callback that returns the current workspace's clipboard format.
    /// </summary>
    private readonly ConceptClipboard conceptClipboard;
    private readonly IWorkspaceScriptExecutor workspaceScriptExecutor;
    /// <summary>
    /// Started when an existing workspace is opened or a new one is created, and read once by
    /// LogSessionLength on close. It is null after opening a path that did not exist.
    /// </summary>
    private Stopwatch? sessionLengthStopwatch;

    /// <summary>
    /// The open handle on the current .lock file and that file's path. The handle stays open with
    /// FileShare.None for as long as the workspace is locked; Unlock closes and deletes it.
    /// </summary>
    private System.IO.FileStream? lockFile;
    private string? lockPath;
    /// <summary>
    /// The single workspace this service works on; null when none is open, and CloseCore sets it
    /// back to null.
    /// </summary>
    private IWorkspace? currentWorkspace;
    /// <summary>
    /// Extension used for journal and clean-script files. It starts as .js, is reset by Create from
    /// the chosen language and by OpenCore from the loaded workspace's language, and keeps its old
    /// value for any other language.
    /// </summary>
    private string journalFileExtension = JournalFileExtensionJavaScript;
    

    public WorkspaceService(IContainerFacade containerFacade,
                            IApplicationPreferences applicationPreferences,
                            ITaskExecutionService taskExecutionService,
                            IOpenFileDialogService openFileDialogService,
                            IScriptBuilder scriptBuilder,
                            IScriptingService scriptingService,
                            IBackgroundWorkerService backgroundWorkerService,
                            IPlotExportService plotExportService,
                            IVisualizationService visualizationService,
                            IRenderingService renderingService,
                            IObjectFactory objectFactory,
                            ISerializationService serializationService,
                            IJournalService journalService,
                            IJsonSerializer jsonSerializer,
                            ISaveFileDialogService saveFileDialogService,
                            IOutputService outputService,
                            IExceptionHandler exceptionHandler,
                            IEventAggregator eventAggregator,
                            IUndoRedoService undoRedoService,
                            IChangeNotificationService changeNotificationService,
                            ILocalizationService localizationService,
                            IPreferencesService preferencesService,
                            IApplicationConstants applicationConstants,
                            IArchivingService archivingService,
                            IProcessService processService,
                            IMessageBoxService messageBoxService,
                            IClipboardService clipboardService,
                            IRecentWorkspacesService recentWorkspacesService,
                            IScriptExportService javaScriptExportService,
                            IExtensionService extensionService,
                            IDependencyManager dependencyManager,
                            IApplicationService applicationService,
                            IExceptionService exceptionService,
                            IEntitlementService iEntitlementService,
                            IWorkspaceScriptExecutor workspaceScriptExecutor,
                            ITelemetryLogger telemetryLogger)
    {
        this.containerFacade = containerFacade;
        this.applicationPreferences = applicationPreferences;
        this.taskExecutionService = taskExecutionService;
        this.openFileDialogService = openFileDialogService;
        this.scriptBuilder = scriptBuilder;
        this.scriptingService = scriptingService;
        this.backgroundWorkerService = backgroundWorkerService;
        this.plotExportService = plotExportService;
        this.visualizationService = visualizationService;
        this.renderingService = renderingService;
        this.objectFactory = objectFactory;
        this.serializationService = serializationService;
        this.journalService = journalService;
        this.jsonSerializer = jsonSerializer;
        this.saveFileDialogService = saveFileDialogService;
        this.outputService = outputService;
        this.exceptionHandler = exceptionHandler;
        this.eventAggregator = eventAggregator;
        this.undoRedoService = undoRedoService;
        this.changeNotificationService = changeNotificationService;
        this.localizationService = localizationService;
        this.preferencesService = preferencesService;
        this.applicationConstants = applicationConstants;
        this.archivingService = archivingService;
        this.processService = processService;
        this.messageBoxService = messageBoxService;
        this.clipboardService = clipboardService;
        this.recentWorkspacesService = recentWorkspacesService;
        this.javaScriptExportService = javaScriptExportService;
        this.extensionService = extensionService;
        this.dependencyManager = dependencyManager;
        this.applicationService = applicationService;
        this.exceptionService = exceptionService;
        this.iEntitlementService = iEntitlementService;
        this.workspaceScriptExecutor = workspaceScriptExecutor;
        this.telemetryLogger = telemetryLogger;

        // Locking is on by default. With it off, Lock always succeeds and Unlock does nothing.
        LockWorkspaces = true;

        // Closing on application exit releases the lock file and ends the session. Every
        // WorkspaceLoadedMessage, including the one this class publishes after open or create,
        // triggers the extra result update.
        eventAggregator.Subscribe<ApplicationExitedMessage>(HandleApplicationExited);
        eventAggregator.Subscribe<WorkspaceLoadedMessage>(HandleWorkspaceLoaded);

        // The format lambda is evaluated on each clipboard use, so it follows whichever workspace
        // is current. It falls back to XML when none is open or the workspace is not a Workspace.
        conceptClipboard = new ConceptClipboard(clipboardService, serializationService, () => (GetCurrentWorkspace() as Workspace)?.ClipboardSerializationFormat ?? SerializationFormat.XML);
    }

    /// <summary>
    /// Raised from OnClosed after the journal and output are cleared and before the session length
    /// is logged.
    /// </summary>
    public event Action Closed;
    /// <summary>
    /// OpenWorkspaceScope sets this to true for the duration of Open and Create and then sets it to
    /// false rather than to its previous value, so a nested scope ends the flag early.
    /// </summary>
    public bool IsOpeningWorkspace { get; set; }
    public bool LockWorkspaces { get; set; }
    /// <summary>
    /// Only Create reads this. When it is true, the workspace is created outside the exception
    /// handler and without OpenWorkspaceScope, so failures reach the caller.
    /// </summary>
    public bool ThrowExceptions { get; set; } = false;

    /// <summary>
    /// Exposes localizationService to the ILocalizable helpers such as TraceLocalizedLine and
    /// FormatLocalizedString that this class calls on itself.
    /// </summary>
    ILocalizationService ILocalizable.LocalizationService => localizationService;

    /// <summary>
    /// CloseCore does nothing when no workspace is open, so calling Close repeatedly is allowed.
    /// </summary>
    public void Close()
    {
        CloseCore();
    }

    public virtual string WorkspaceExtension => applicationConstants.WorkspaceExtension;

    /// <summary>
    /// Both registration and lookup upper-case the key, so lookup ignores case: ".dat" and ".DAT"
    /// find the same type, and an unregistered extension gives null.
    /// </summary>
    public Type? GetDropConceptType(string ext)
    {
        return dropTypes.GetValueOrDefault(ext.ToUpperInvariant());
    }

    public void SaveAsScript(string filePath)
    {
        // With no workspace this returns before the null check, so a null path is ignored rather
        // than rejected.
        if (currentWorkspace is null) return;

        if (filePath is not null)
        {
            // A relative path is taken relative to the folder of the workspace file, so "out.js"
            // for a workspace at F/Model.x becomes F/out.js.
            if (!Path.IsPathRooted(filePath))
            {
                var workspaceRootDirectory = Path.GetDirectoryName(currentWorkspace.GetFileName());
                if (string.IsNullOrEmpty(workspaceRootDirectory))
                    throw new InvalidOperationException("Workspace root directory does not exist.");
                var fullFilePath = Path.Combine(workspaceRootDirectory, filePath);
                exceptionHandler.Handle(() => SaveAsCleanJavaScriptCore(currentWorkspace, fullFilePath));
            }
            else
            {
                exceptionHandler.Handle(() => SaveAsCleanJavaScriptCore(currentWorkspace, (filePath)));
            }

            // The undo action records the path exactly as given, relative or not, inside a
            // SaveAsScript("...") statement, and it is added after the export call.
            var action = $"SaveAsScript(\"{filePath}\");";
            
            undoRedoService.AddUndoRedoAction(new CompositeUndoRedoAction(action));
            return;
        }

        throw new ArgumentNullException(nameof(filePath));
    }

    /// <summary>
    /// Writes a script for a single concept subtree rather than the whole workspace; both arguments
    /// must be non-null.
    /// </summary>
    public void SaveAsCommandFile(IConcept concept, string filePath)
    {
        ArgumentNullException.ThrowIfNull(concept);
        ArgumentNullException.ThrowIfNull(filePath);
        
        exceptionHandler.Handle(() => SaveAsCleanJavaScriptCore(concept, filePath));
    }

    /// <summary>
    /// Writes only the serialized workspace and its dependencies.json. Unlike Save, it does not
    /// sync the journal, write a clean script or clear IsModified, and it does nothing when no
    /// workspace is open.
    /// </summary>
    public void SaveTemplate(string fileName)
    {
        if (currentWorkspace == null)
            return;

        exceptionHandler.Handle(() => SaveCore(fileName));
    }


    /// <summary>
    /// Returns the stored list itself, not a copy. The tuple element names here differ from the
    /// field's; only the element positions carry over.
    /// </summary>
    public List<(int CpwId, int MemberId, int BrowserId)> GetSelectedParts()
    {
        return selectedParts;
    }

    /// <summary>
    /// Stores the caller's list by reference, so later changes to that list show through
    /// GetSelectedParts. No selection message is published.
    /// </summary>
    public void SetSelectedParts(List<(int, int, int)> selectedPartsToBeSet)
    {
        selectedParts = selectedPartsToBeSet;
    }

    private List<(int ConceptId, int BuildingPlanPartId, int PropertyId)> selectedParts = new();
        
    public IEnumerable<IConcept> GetSelectedConcepts()
    {
        return selectedConcepts;
    }

    /// <summary>
    /// Replaces the concept selection and publishes SelectionChangedMessage with sender as its
    /// source. The input is enumerated once into a list, and that list becomes the new selection.
    /// </summary>
    public void SetSelectedConcepts(object sender, IEnumerable<IConcept> selectedConceptsToBeSet)
    {
        var conceptList = selectedConceptsToBeSet.ToList();
        
        // Track concept selection for telemetry (type names only, no concept names/paths)
        telemetryLogger.LogConceptsSelected(conceptList.Select(c => c.GetType().Name).ToList(), sender.GetType().Name);

        // Clear acts on the previous list object before it is replaced, so a list obtained earlier
        // from GetSelectedConcepts becomes empty.
        selectedConcepts.Clear();
        selectedConcepts = conceptList;

        PublishSelectionChangedMessage(sender);
    }

    /// <summary>
    /// Wraps each selected concept in a SelectedConcept. An empty selection still publishes a
    /// message with an empty list, as CloseCore does on close.
    /// </summary>
    private void PublishSelectionChangedMessage(object sender)
    {
        var selection = selectedConcepts.Select(c => new SelectedConcept
        {
            Concept = c
        }).ToList();
        var changedMessage = new SelectionChangedMessage(sender, selection);
        eventAggregator.Publish(changedMessage);
    }

    private List<IConcept> selectedConcepts = [];

/// <summary>
/// With nothing open, restarts with a null argument. Otherwise it saves, closes (which releases the
/// lock) and restarts with the workspace path minus its extension, e.g. F/Model.x becomes F/Model.
/// </summary>
public void SaveAndRestart()
    {
        var restartWorkspace = GetCurrentWorkspace();

        if (restartWorkspace is null)
        {
            applicationService.Restart(null);
            return;
        }

        Save();

        var workspacePath = restartWorkspace.GetFileName();
        Close();

        var workspaceDir = Path.GetDirectoryName(workspacePath) ?? string.Empty;
        var workspaceName = Path.GetFileNameWithoutExtension(workspacePath) ?? string.Empty;
        applicationService.Restart(Path.Combine(workspaceDir, workspaceName));
    }

    /// <summary>
    /// Returns the bare base name only when location is null. Otherwise numbering starts at 1 and
    /// stops at the first folder that does not exist under location: with base W and folders W1 and
    /// W2 present, the result is W3.
    /// </summary>
    public string GetNextFreeNewWorkspaceName(string? location)
    {
        var baseFolderName = applicationConstants.DefaultNewWorkspaceName;
        if (location == null)
            return baseFolderName;
        var counter = 1;
        var folderName = baseFolderName + counter;

        while (Directory.Exists(Path.Combine(location, folderName)))
        {
            counter++;
            folderName = baseFolderName + counter;
        }

        return folderName;
    }

    /// <summary>
    /// The journal sync and the modified-state request run even when no workspace is open.
    /// </summary>
    public void Save()
    {
        journalService.SyncContentToMainJournal();
        eventAggregator.Publish(new UpdateModifiedStateMessage());
        var ws = currentWorkspace;
        if (ws is null) return;

        var filePath = ws.GetFileName();
        // The clean script sits beside the workspace file as
        // <name>_clean_<yyyy-MM-dd_HH-mm-ss><ext>, so saves made in different seconds each add a
        // new file rather than overwrite an earlier one.
        var cleanFile = Path.GetFileNameWithoutExtension(filePath) + "_clean_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + journalFileExtension;
        cleanFile = Path.Combine(Path.GetDirectoryName(ws.GetFileName()) ?? string.Empty, cleanFile);

        // All four steps run in one handled action. If SaveCore throws, no clean script is written
        // and IsModified stays true, so the workspace still counts as unsaved.
        exceptionHandler.Handle(filePath, () =>
                                          {
                                              SaveCore(filePath);

                                              SaveAsCleanJavaScriptCore(currentWorkspace, cleanFile);

                                              currentWorkspace!.IsModified = false;
                                              PublishWorkspaceChangedMessage(WorkspaceChangeAction.Saved);
                                          });
    }

    public IWorkspace? GetCurrentWorkspace()
    {
        return currentWorkspace;
    }

    public bool IsModified()
    {
        // The update request is published before the flag is read; with no workspace the result is
        // false.
        eventAggregator.Publish(new UpdateModifiedStateMessage());
        return GetCurrentWorkspace() != null && GetCurrentWorkspace()!.IsModified;
    }

    public virtual void Archive(string fileName)
    {
        // Requires an open workspace; otherwise throws a ConceptException with the localized
        // NoWorkspace text.
        var workspace = GetCurrentWorkspace();
        if (workspace == null)
            throw new ConceptException(this.FormatLocalizedString(LocalizationKeys.NoWorkspace), null);
        var filesList = new List<ArchiveFile>();
        // Each archive provider must be a Concept, since it is cast to one. Its short concept path
        // becomes its folder inside the archive (e.g. /Folder/Item/ gives Folder\Item), and files
        // that no longer exist on disk are skipped.
        foreach (var archiveProvider in workspace.GetDescendants<IArchiveFileProvider>(true))
        {
            var concept = (Concept)archiveProvider;
            var path = concept.GetShortConceptPath().Trim('/').Replace('/', '\\');
            filesList.AddRange(from inputFile in archiveProvider.GetArchiveFiles()
                               where File.Exists(inputFile)
                               select new ArchiveFile(inputFile, path));
        }
        // Only writing the archive and the steps after it are guarded: a failure there is traced
        // and the method returns normally, while errors raised while collecting files propagate.
        try
        {
            // Create truncates an existing file, so no trailing bytes of a longer file remain.
            using (FileStream fs = File.Create(fileName))
            {
                archivingService.Archive(fs, filesList);
            }

            this.TraceLine("");
            this.TraceLocalizedLine(LocalizationKeys.WorkspaceArchived, fileName);
            
            processService.ExploreFile(fileName);
        }
        catch (Exception e)
        {
            exceptionService.Trace(e);
        }
    }

    /// <summary>
    /// Checks if the current clipboard content can be pasted to the specified target concept.
    /// Uses both semantic checks (via CanAdd) and type checks (via CanBeAddedTo) to determine compatibility.
    /// </summary>
    /// <param name="target">The target concept where the clipboard data might be pasted.</param>
    /// <returns>True if the clipboard content can be pasted to the target, false otherwise.</returns>
    public virtual bool CanPaste(ICompositeConcept target)
    {
        // Returns false for a target that is not a CompositeConcept and for an empty or unreadable
        // clipboard. The clipboard is read afresh on every call.
        if (target is not CompositeConcept parentTarget)
        {
            return false;
        }

        var clipboardResult = conceptClipboard.GetConceptsFromClipboard();
        if (clipboardResult.IsClipboardEmpty || !clipboardResult.HasValidConcepts)
        {
            return false;
        }

        // First check: Can the target accept these concept types semantically?
        var allTypesCanBeAdded = clipboardResult.Concepts.All(c => 
            parentTarget.CanAdd(c.GetType()));
        
        if (!allTypesCanBeAdded)
        {
            return false;
        }

        // Second check: Are all pasted concepts compatible with the target type? 
        var allConceptsCompatible = clipboardResult.Concepts.All(c => 
            c is Concept concept && concept.CanBeAddedTo(parentTarget));
        
        if (allConceptsCompatible)
        {
            // All concepts are compatible with the target - allow the paste
            return true;
        }

        // Third check: allow the paste only when none of the pasted items is a Concept
        var hasConceptTypes = clipboardResult.Concepts.Any(c => c is Concept);
        return !hasConceptTypes;
    }

    public virtual void CopyToClipboard(List<IConcept> concepts)
    {
        // The journal is suspended while the concepts are written to the clipboard. Only
        // InvalidOperationException is traced; other exceptions propagate.
        using (_ = journalService.Suspend())
        {
            try
            {
                conceptClipboard.PutConceptsToClipboard(concepts);
            }
            catch (InvalidOperationException exception)
            {
                exceptionService.Trace(exception);
            }
        }
    }

    /// <summary>
    /// parentConcept must be a CompositeConcept, since it is cast. The name comes from defaultName
    /// when given, otherwise from the type, and either way it passes through the parent's
    /// SuggestConceptName.
    /// </summary>
    public virtual IConcept CreateConcept(Type type, IConcept parentConcept, string? defaultName = null, bool suppressAutoVisibility = false)
    {
        var compositeParent = (CompositeConcept)parentConcept;
        var defName = defaultName != null ? compositeParent.SuggestConceptName(defaultName) : compositeParent.SuggestConceptName(type);
        using (var scope = new UndoTransactionScope(undoRedoService))
        {
            // The object is created inside the undo transaction. The variable binding and
            // ConceptAddedMessage from OnAdded follow after Complete.
            var newConcept = (Concept) objectFactory.CreateObject(type, compositeParent, defName);

            scope.Complete();
            
            OnAdded(newConcept, suppressAutoVisibility);
            return newConcept;
        }
    }

    public virtual void DeleteConcept(IConcept concept)
    {
        // Only children of a CompositeConcept can be deleted, because removal goes through the
        // parent's Children list.
        if (concept.GetParent() is not CompositeConcept parent)
        {
            throw new InvalidOperationException("Cannot delete concept " + concept.Name + ". Parent should be a CompositeConcept.");
        }

        // Reference names for the concept are removed from the scripting context first. Statements
        // built from what was removed come before the delete statement in the recorded script.
        var deletedConcepts = ScriptingUtilities.GetReferenceNames(concept);
        var deletedReferencesContext = scriptingService.RemoveReferencesInContext(deletedConcepts);
        var automaticReferenceRemoval = scriptBuilder.BuildReferenceStatements(deletedReferencesContext);
        var deleteScript = string.Empty;
        Dictionary<string, object?>? deleteContext = null;
        // While the journal is suspended, the undo scope gets an empty script and a null context.
        if (!journalService.IsSuspended)
        {
            deleteScript = automaticReferenceRemoval + scriptBuilder.BuildDeleteInstanceStatement((IScriptableObject)concept, parent, deletedConcepts);
            deleteContext = scriptingService.BindVariables(deletedReferencesContext);
        }

        // ConceptDeletingMessage goes out while the concept is still in its parent. The undo
        // action captures the parent, its list, the concept and its current index, so undo can put
        // the concept back at the same position.
        using (var undoRedoScope = new UndoTransactionScope(undoRedoService, deleteScript, deleteContext))
        {
            eventAggregator.Publish(new ConceptDeletingMessage(concept));
            using (new JournalSuspensionScope(journalService))
            {
                undoRedoService.AddUndoRedoAction(new DeleteInstanceUndoRedoAction(parent, parent.Children, concept, parent.Children.IndexOf((Concept) concept), concept.Name, string.Empty));
            }

            undoRedoScope.Complete();
        }


        // The actual removal runs with both journal and undo recording suspended, because the
        // deletion has already been recorded through the undo action and script above.
        using (journalService.Suspend())
        {
            undoRedoService.BeginSuspend();
            parent.Children.Remove((Concept) concept);
            undoRedoService.EndSuspend();
        }

        // Deleting a selected concept, or one with a selected descendant, narrows the selection.
        UpdateSelectedConcepts(concept);
    }

    private void UpdateSelectedConcepts(IConcept concept)
    {
        var previousSelection = selectedConcepts.ToList();
        // FindAll collects the IConcepts in the deleted subtree. A new selection is published only
        // if at least one of them was selected, so deleting something unrelated leaves the
        // selection and its listeners untouched.
        var removedConcepts = ((Concept) concept).FindAll<IConcept>().ToList();
        if (removedConcepts.Any(previousSelection.Contains))
        {
            SetSelectedConcepts(this, previousSelection.Except(removedConcepts).ToList());
        }
    }

    public virtual void SetConceptVisibility(IConcept concept, Visibility visible)
    {
        // Non-renderable concepts are ignored; for the others the change is only announced, with
        // this service as sender.
        if (concept is not IRenderable renderable)
        {
            return;
        }

        eventAggregator.Publish(new ConceptVisibilityMessage((Concept) renderable, visible, this));
    }

    public void Copy(IConcept concept, ICompositeConcept target, int index)
    {
        // Index -1 means no position. It is then left out of the arguments recorded for the Copy
        // call.
        List<object> parameterObjects = [concept, target];
        if (index != -1)
        {
            parameterObjects.Add(index);
        }

        // The copy is an XML round trip made before the undo scope opens. It still carries the
        // original Ids until AddConcept remaps them.
        var conceptCopy = (Concept) CreateConceptCopy(concept);
        using (var invokeMethodUndoScope = BeginInvokeMethodUndoScope(null, null, nameof(Copy), parameterObjects.ToArray()))
        {
            // The add, reference resolution and reordering run with the journal suspended, while
            // the surrounding scope carries the Copy call itself.
            using (new JournalSuspensionScope(journalService))
            {
                AddConcept(target, conceptCopy, true);
                ResolveReferences(conceptCopy);
                var parentChangeableList = ((CompositeConcept)target).Children;
                var currentIndex = parentChangeableList.IndexOf(conceptCopy);
                // Moves the copy to the requested index. When index lies past the copy's current
                // slot it is reduced by one, because removing the copy shifts later items left:
                // with the copy at 1 and index 3, it is reinserted at 2, which is just before the
                // item that was at 3.
                if (currentIndex != index && index != -1)
                {
                    parentChangeableList.Remove(conceptCopy);
                    parentChangeableList.Insert(index > currentIndex ? index - 1 : index, conceptCopy);
                }
            }

            invokeMethodUndoScope.Complete();
        }
    }

    /// <summary>
    /// Invalid clipboard data is reported before an empty clipboard. Items are pasted one by one in
    /// clipboard order, and an exception on one item leaves the earlier items pasted.
    /// </summary>
    public virtual void Paste(ICompositeConcept target)
    {
        var clipboardResult = conceptClipboard.GetConceptsFromClipboard();
        if (!clipboardResult.HasValidConcepts)
        {
            throw new ConceptException(this, LocalizationKeys.CannotPasteInvalidClipboardData);
        }

        if (clipboardResult.IsClipboardEmpty)
        {
            throw new ConceptException(this, LocalizationKeys.CannotPasteClipboardIsEmpty);
        }

        foreach (var pastedConcept in clipboardResult.Concepts)
        {
            PasteSingleConcept(target, pastedConcept);
        }
    }

    private void PasteSingleConcept(ICompositeConcept target, IConcept pastedConcept)
    {
        if (pastedConcept is not Concept pastedConceptObject)
        {
            throw new ConceptException(this, LocalizationKeys.CannotPasteInvalidClipboardData);
        }

        if (target is not CompositeConcept targetCompositeConcept)
        {
            throw new ConceptException(this, LocalizationKeys.CannotPasteInvalidTarget);
        }

        // A concept whose Id already exists in the workspace, such as one copied from this
        // workspace, is duplicated through Copy and appended to the target instead of being
        // rebuilt from the clipboard data.
        var existingConcept = currentWorkspace.Find(c => ((Concept) c).Id == pastedConceptObject.Id);
        if (existingConcept is not null)
        {
            Copy(existingConcept, targetCompositeConcept, -1);
            return;
        }

        // Otherwise the clipboard object gets new Ids and the name that the target's
        // SuggestConceptName returns.
        RemapConceptsIdAndRelations(pastedConceptObject);

        var conceptName = targetCompositeConcept.SuggestConceptName(pastedConceptObject.Name);
        pastedConceptObject.Name = conceptName;
        // The parent is set only for the export, so the generated script places the concept under
        // the target. It is cleared again before the script runs; the concept is then created by
        // executing that script, not by adding this object.
        pastedConceptObject.SetParent(targetCompositeConcept);

        var javaScriptExportService = new JavaScriptExportService(currentWorkspace.GetScriptBuilder());
        var exportBuilder = new StringBuilder();
        javaScriptExportService.WriteObject(pastedConceptObject, exportBuilder, null);

        pastedConceptObject.SetParent(null);
        // Each statement that runs is logged as a script reference. The callback returns false on
        // the first statement that raised an exception.
        scriptingService.Execute(exportBuilder.ToString(), null, (statement, _, exception) =>
        {
            if (exception != null)
            {
                return false;
            }

            workspaceScriptExecutor.LogScriptReference(statement);
            return true;
        });
    }

    /// <summary>
    /// OpenCore calls this with undoTransaction set to false for a command input file.
    /// </summary>
    public void ExecuteCommandFile(string filePath, bool undoTransaction = true)
    {
        workspaceScriptExecutor.ExecuteScriptFromFile(this, filePath, undoTransaction);
    }

    public object? ExecuteScript(string commands, ScriptExecutionOptions options)
    {
        return workspaceScriptExecutor.RunScript(commands, options);
    }

    public virtual void ExportAsTemplate(IConcept concept, string filePath)
    {
        // The export is recorded as an ExportAsTemplate call. An argument that is not a Concept
        // reaches CreateConceptTemplate as null and causes an ArgumentNullException, and an
        // existing file at filePath is overwritten.
        using (var invokeMethodUndoScope = BeginInvokeMethodUndoScope(null, null, nameof(ExportAsTemplate), concept, filePath))
        {
            var conceptTemplate = CreateConceptTemplate(concept as Concept);
            XmlSerializer xmlSerializer = new(typeof(ConceptTemplate));
            using (FileStream fileStream = new(filePath, FileMode.Create, FileAccess.Write))
            {
                xmlSerializer.Serialize(fileStream, conceptTemplate);
            }

            invokeMethodUndoScope.Complete();
        }
    }

    public virtual IConcept? ImportTemplate(ICompositeConcept parentConcept, string filePath)
    {
        Concept? newConcept = null;
        // If the file cannot be read as a ConceptTemplate, the method returns null without
        // completing the undo scope. A failure while building the concepts is traced, the scope is
        // still completed, and the result is null.
        using (var invokeMethodUndoScope = BeginInvokeMethodUndoScope(null, null, nameof(ImportTemplate), parentConcept, filePath))
        {
            if (ImportConceptTemplate(filePath) is not ConceptTemplate conceptTemplate)
            {
                return null;
            }

            try
            {
                newConcept = AddConceptByConceptTemplate(parentConcept, conceptTemplate);
            }
            catch (Exception ex)
            {
                exceptionService.Trace(ex);
            }

            invokeMethodUndoScope.Complete();
            return newConcept;
        }
    }

    /// <summary>
    /// Hands the workspace every service it needs in one configuration object. currentWorkspace
    /// must already be set; CreateCore and OpenCore call this after SetFileName, and OnAttached
    /// then runs with change notifications suspended.
    /// </summary>
    public virtual void InitializeWorkspace()
    {
        var configuration = new ConceptWorkspaceServiceConfiguration
                            {
                                WorkspaceService = this,
                                ContainerFacade = containerFacade,
                                LocalizationService = localizationService,
                                JsonSerializer = jsonSerializer,
                                SaveFileDialogService = saveFileDialogService,
                                PreferencesService = preferencesService,
                                ApplicationPreferences = applicationPreferences,
                                ApplicationConstants = applicationConstants,
                                TaskExecutionService = taskExecutionService,
                                EventAggregator = eventAggregator,
                                MessageBoxService = messageBoxService,
                                OpenFileDialogService = openFileDialogService,
                                JournalService = journalService,
                                UndoRedoService = undoRedoService,
                                ScriptBuilder = scriptBuilder,
                                ScriptingService = scriptingService,
                                BackgroundWorkerService = backgroundWorkerService,
                                ObjectFactory = objectFactory,
                                ChangeNotificationService = changeNotificationService,
                                PlotExportService = plotExportService,
                                VisualizationService = visualizationService,
                                RenderingService = renderingService,
                                ExceptionService = exceptionService,
                                EntitlementService = iEntitlementService,
                                TelemetryLogger = telemetryLogger,
                                ProcessService = processService
                            };
        currentWorkspace.InitializeWorkspace(configuration);
        var changeNotificationServiceControl = changeNotificationService as IChangeNotificationServiceControl;
        changeNotificationServiceControl?.Suspend();

        currentWorkspace.OnAttached();

        changeNotificationServiceControl?.Resume();
    }

    /// <summary>
    /// commandInputFile, when given, runs after the workspace has loaded.
    /// </summary>
    public void Open(string workspacePath, string? commandInputFile = null)
    {
        if (!exceptionHandler.Handle(workspacePath, () =>
                                                    {
                                                        // Only opening a path that exists is timed and
                                                        // logged; for a missing path, OpenCore just traces
                                                        // the problem.
                                                        var openExisting = Path.Exists(workspacePath);

                                                        using var openWorkspaceEvent = openExisting ? telemetryLogger.LogWorkspaceOpened() : null;
                                                        sessionLengthStopwatch = openExisting ? Stopwatch.StartNew() : null;
                                                        // The model transaction, OpenWorkspaceScope and undo
                                                        // suspension wrap the whole load, so the loading
                                                        // steps are not recorded for undo. The finally block
                                                        // resumes undo even if OpenCore throws.
                                                        using var modelTransaction = new ModelTransaction(null, changeNotificationService as IChangeNotificationServiceControl, renderingService);
                                                        using (new OpenWorkspaceScope(this))
                                                        {
                                                            undoRedoService.BeginSuspend();
                                                            try
                                                            {
                                                                OpenCore(workspacePath, commandInputFile);
                                                            }
                                                            finally
                                                            {
                                                                undoRedoService.EndSuspend();
                                                            }
                                                        }

                                                        // Completed only when OpenCore returns normally. The
                                                        // telemetry data is attached after that, while the
                                                        // event is still undisposed.
                                                        modelTransaction.Complete();

                                                        if (openWorkspaceEvent is not null)
                                                            AttachOpenWorkspaceTelemetryData(openWorkspaceEvent);
                                                    }))
        {
            // When the handler returns false, the lock taken for the new path is released.
            Unlock();
        }
    }

    public void Import(string resource)
    {
        Console.WriteLine("TODO: Importing " + resource);
    }

    /// <summary>
    /// The first type registered for an extension wins. A later registration with a different type
    /// is only traced, and repeating the same pair does nothing, so loading the same extension
    /// assembly twice registers nothing new and traces nothing.
    /// </summary>
    public void RegisterDropTypes(string extension, Type conceptType)
    {
        var extensionValue = extension.ToUpperInvariant();
        var added = dropTypes.TryAdd(extensionValue, conceptType);
        if (!added)
        {
            var currentValue = dropTypes[extensionValue];
            if (currentValue != null && currentValue != conceptType)
            {
                Trace.WriteLine($"ERROR: Drop action for '{extensionValue}' file extension is already by `{currentValue}` and cannot be connected to `{conceptType}`!");
            }
        }
    }

    public void Create(Type workspaceType, string location, string folderName, string name, string? templateFile = null,
                       string? inputUnitFile = null, string? workspaceExtension = null, string? commandFile = null, ScriptingLanguage scriptingLanguage = ScriptingLanguage.JavaScript)
    {
        // An unknown language keeps the previous extension rather than resetting it.
        journalFileExtension = scriptingLanguage switch
        {
            ScriptingLanguage.JavaScript => JournalFileExtensionJavaScript,
            ScriptingLanguage.Python => JournalFileExtensionPython,
            _ => journalFileExtension
        };
        var workspaceFolder = Path.Combine(location, folderName.Trim());
        // The length limit applies to the full resolved path, including folder, name and
        // extension. For example, a 240-character folder path plus a separator and an 11-character
        // file name gives 252, which is rejected.
        var workspaceFile = Path.GetFullPath(Path.Combine(workspaceFolder, name.Trim() + workspaceExtension));
        if (workspaceFile.Length > 250)
            throw new PathTooLongException(name + " is too long as workspace name.");
        // An existing workspace file is replaced only when an extension was given. The file must
        // be lockable first; then it and its journal, found by swapping the extension, are
        // deleted.
        if (!string.IsNullOrWhiteSpace(workspaceExtension) && File.Exists(workspaceFile))
        {
            if (!Lock(workspaceFile))
            {
                var appName = ApplicationUtilities.GetApplicationName();
                throw new InvalidOperationException(this.FormatLocalizedString(LocalizationKeys.WorkspaceCannotBeDeleted, name, workspaceFile, appName));
            }

            exceptionHandler.Handle(workspaceFile, () => File.Delete(workspaceFile));
            var journalFile = Path.ChangeExtension(workspaceFile, journalFileExtension);
            exceptionHandler.Handle(journalFile, () => File.Delete(journalFile));
        }

        if (ThrowExceptions)
        {
            CreateWorkspace();
        }
        else
        {
            exceptionHandler.Handle(workspaceFolder, () =>
                                                     {
                                                         using (new OpenWorkspaceScope(this))
                                                         {
                                                             CreateWorkspace();
                                                         }
                                                     });
        }
        return;

        // Starts the session stopwatch and logs the creation. The logged input-file value is the
        // length of the command file path string, or 0 when there is none, not the size of the
        // file.
        void CreateWorkspace()
        {
            using var openWorkspaceEvent = telemetryLogger.LogWorkspaceCreated();
            sessionLengthStopwatch = Stopwatch.StartNew();
            CreateCore(workspaceType, location, folderName, name, templateFile, inputUnitFile, commandFile, scriptingLanguage);

            int inputFileLength = string.IsNullOrEmpty(commandFile) ? 0 : commandFile.Length;
            openWorkspaceEvent?.AttachCreateWorkspaceTelemetryData(templateFile, inputUnitFile, inputFileLength, scriptingLanguage);
        }
    }

    public virtual GALDALOR.Commons.ModelCore.UndoTransactionScope BeginInvokeMethodUndoScope(string? assignTo, IScriptableObject? instance, string methodName, params object[] arguments)
    {
        var script = string.Empty;
        Dictionary<string, object?> context = new();

        // This test is also true when there is no undo service. While an undo or redo is being
        // replayed, a scope with an empty script and context is returned, so nothing new is
        // scripted during the replay.
        if (undoRedoService is not { IsInUndoScope: false, IsInRedoScope: false })
        {
            return new UndoTransactionScope(undoRedoService, script, context);
        }

        // The instance goes first in the inputs, followed by the arguments, so references to any
        // of them are collected.
        var transformedInputs = new List<object?>
                                {
                                    instance
                                };
        transformedInputs.AddRange(arguments);
        var refContext = ScriptingUtilities.GetReferenceNames(transformedInputs);
        // The reference statements are built from what RemoveReferencesInContext returns, while
        // the invocation is built from the full refContext.
        var refContextWithoutRequiredReferences = scriptingService.RemoveReferencesInContext(refContext);
        script = scriptBuilder.BuildReferenceStatements(refContextWithoutRequiredReferences) + scriptBuilder.InvokeMethod(assignTo, instance, methodName, refContext, arguments);
        // A result variable is added with a null value so that it is bound along with the
        // references.
        if (assignTo is not null)
            refContext[assignTo] = null;
        context = scriptingService.BindVariables(refContext);

        return new UndoTransactionScope(undoRedoService, script, context);
    }

    public virtual void ExecuteWithSuspendedNotifications(Action action)
    {
        if (action is null)
        {
            throw new ArgumentNullException(nameof(action));
        }

        // Notifications and rendering are resumed in the finally block even if the action throws.
        // Resuming and the WaitOnUpdate call with 1000 both happen before the rendering suspension
        // ends.
        var changeNotificationServiceControl = changeNotificationService as IChangeNotificationServiceControl;
        try
        {
            changeNotificationServiceControl?.Suspend();
            renderingService?.BeginSuspend();
            action();
        }
        finally
        {
            changeNotificationServiceControl?.Resume();
            changeNotificationServiceControl?.WaitOnUpdate(1000);
            renderingService?.EndSuspend();
        }
    }

    /// <summary>
    /// Temporarily changes a workspace's StartupDirectory and restores, on Dispose, the value it
    /// had at construction. Nested scopes must be disposed in reverse order for the outer value to
    /// come back.
    /// </summary>
    public class SettingStartupDirectoryScope : IDisposable
    {
        private readonly string originalStartupDirectory;
        private readonly IWorkspace workspace;

        public SettingStartupDirectoryScope(IWorkspace workspace, string newDirectory)
        {
            this.workspace = workspace;
            originalStartupDirectory = this.workspace.StartupDirectory;
            this.workspace.StartupDirectory = newDirectory;
        }

        public void Dispose()
        {
            workspace.StartupDirectory = originalStartupDirectory;
        }
    }

    private sealed class OpenWorkspaceScope : IDisposable
    {
        private readonly IWorkspaceService workspaceService;

        public OpenWorkspaceScope(IWorkspaceService workspaceService)
        {
            this.workspaceService = workspaceService;
            this.workspaceService.IsOpeningWorkspace = true;
        }

        public void Dispose()
        {
            if (workspaceService != null)
            {
                workspaceService.IsOpeningWorkspace = false;
            }
        }
    }

    /// <summary>
    /// Adds one metric per concept type name among the workspace's descendants that pass the
    /// not-FilteringFolder filter, plus Count.Total. For example, two items of one type and three
    /// of another give those two counts and a Count.Total of 5.
    /// </summary>
    private void AttachOpenWorkspaceTelemetryData(TimedTelemetryEvent openWorkspaceEvent)
    {
        var metricsSw = Stopwatch.StartNew();
        var workspace = GetCurrentWorkspace();
        if (workspace is not null && openWorkspaceEvent is not null)
        {
            var allChildren = workspace
                              .GetDescendants(o => o is not FilteringFolder, false)
                              .ToList();

            // Groups are sorted by type name before the dictionary is built, and each key is
            // formatted by TelemetryMetrics.FormatTypeCount.
            var typesCountPerTypeMetrics = allChildren
                                           .GroupBy(item => item.GetType().Name)
                                           .Where(item => item.Key is not null)
                                           .OrderBy(group => group.Key)
                                           .ToDictionary(
                                               group => TelemetryMetrics.FormatTypeCount(group.Key),
                                               group => (double)group.Count()
                                           );

            typesCountPerTypeMetrics.Add("Count.Total", allChildren.Count);

            openWorkspaceEvent.AddMetrics(typesCountPerTypeMetrics);
        }
    }

    /// <summary>
    /// Runs after currentWorkspace has been set to null, so the Closed message carries a null
    /// workspace. The journal and output are cleared before listeners of the Closed event run.
    /// </summary>
    private void OnClosed()
    {
        PublishWorkspaceChangedMessage(WorkspaceChangeAction.Closed);

        journalService.Clear();
        outputService.Clear();

        Closed?.Invoke();

        LogSessionLength();
    }

    /// <summary>
    /// Logs only once per session: Reset stops and zeroes the stopwatch, so a second close finds it
    /// not running. The length is whole seconds, truncated, so 125.9 s is logged as 125.
    /// </summary>
    private void LogSessionLength()
    {
        if (sessionLengthStopwatch is null || !sessionLengthStopwatch.IsRunning)
        {
            return;
        }

        var sessionLength = sessionLengthStopwatch.Elapsed;
        telemetryLogger?.LogWorkspaceSessionEnded((int)sessionLength.TotalSeconds);
        sessionLengthStopwatch.Reset();
    }

    /// <summary>
    /// Reads every public property whose generic type definition is ReferentialList&lt;&gt; or
    /// Reference&lt;&gt;. Only the getter call matters; its value is discarded. Copy uses this on a
    /// fresh copy after it has been added.
    /// </summary>
    private static void ResolveReferences(Concept concept)
    {
        foreach (var propertyInfo in concept.GetType().GetProperties())
        {
            if (propertyInfo.PropertyType.IsGenericType)
            {
                if (propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(ReferentialList<>) ||
                    propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(Reference<>))

                {
                    _ = propertyInfo.GetMethod?.Invoke(concept, null);
                }
            }
        }
    }

    /// <summary>
    /// Must run while currentWorkspace is still set: every IWorkspaceObject in it gets OnClosing
    /// before the Closing message is published.
    /// </summary>
    private void OnClosing()
    {
        currentWorkspace!.GetDescendants<IWorkspaceObject>(true).ForEach(w => w.OnClosing());
        PublishWorkspaceChangedMessage(WorkspaceChangeAction.Closing);
    }

    private void CreateCore(Type workspaceType, string location, string folderName, string name, string? templateFile, string? inputUnitFile, string? commandFile,
                            ScriptingLanguage scriptingLanguage = ScriptingLanguage.JavaScript)
    {
        var workspaceDirectory = Path.Combine(location.Trim(), folderName.Trim());
        this.TraceLocalizedLine(LocalizationKeys.CreatingWorkspace, workspaceDirectory, templateFile);
        // Close currently open workspace
        if (currentWorkspace is not null)
        {
            Close();
        }

        this.TraceLine("");
        var workspaceFile = Path.GetFullPath(Path.Combine(workspaceDirectory, name + WorkspaceExtension));
        if (templateFile is not null)
        {
            try
            {
                // New Ids are put into the template text before it is deserialized, so the new
                // workspace shares no Id values with the template file.
                var listOfUsedIds = GetListOfUsedIds(templateFile);
                var memoryStream = GetMemoryCopyStreamOfFileWhereAllIdsOfTheListAreTextuallyReplaced(templateFile, listOfUsedIds);
                // Dependencies are read from the template's own folder, and their extensions are
                // loaded before the template is deserialized.
                ReadDependencies(Path.GetDirectoryName(templateFile));

                var extensions = dependencyManager.LoadDependencies();
                LoadExtensions(extensions);
                currentWorkspace = (IWorkspace) serializationService.Deserialize(memoryStream, SerializationFormat.XML);
            }
            catch (Exception e)
            {
                exceptionService.Trace(e);
                throw;
            }
        }

        // Without a template, or when deserialization gave nothing, an empty workspace of
        // workspaceType is created through the object factory.
        if (currentWorkspace is null)
        {
            currentWorkspace = CreateEmptyWorkspace(name, workspaceType);
        }

        // ensure that we have a workspace at this point
        if (currentWorkspace is not null)
        {
            // The order matters here. The file name is set before InitializeWorkspace, and the
            // scripting language is set after it but before InitializeScriptingService reads it.
            // IsModified is set to true so a new workspace counts as unsaved.
            currentWorkspace.SetFileName(workspaceFile);
            if (templateFile is not null)
            {
                currentWorkspace.InitializeTemplate();
            }

            if (inputUnitFile is not null)
            {
                currentWorkspace.SetInputUnits(inputUnitFile);
            }

            currentWorkspace.InitializeFromPreferences(preferencesService);
            InitializeWorkspace();
            currentWorkspace.ScriptingLanguage = scriptingLanguage;
            InitializeScriptingService();
            currentWorkspace.IsModified = true;
        }

        if (!Directory.Exists(workspaceDirectory))
        {
            Directory.CreateDirectory(workspaceDirectory);
        }

        // The recent-list entry, variable binding, journal, undo tracking and lock all follow
        // creation of the folder.
        AddOrUpdateRecentWorkspaceItem(workspaceFile);

        currentWorkspace.BindVariables();
        OpenJournal();
        InitializeUndoRedo();
        Lock(workspaceFile);
        // The journal starts with a full script export of the new workspace, so it begins from the
        // created state rather than empty.
        using (var memoryStream = new MemoryStream())
        {
            javaScriptExportService.Export(currentWorkspace as IScriptableObject, memoryStream, null, null);
            memoryStream.Seek(0, SeekOrigin.Begin);
            using (StreamReader sr = new(memoryStream))
            {
                var script = sr.ReadToEnd();
                journalService.Append(script);
            }
        }

        // The undo history is cleared after a command file has run, so its steps cannot be undone.
        if (!string.IsNullOrWhiteSpace(commandFile))
        {
            ExecuteCommandFile(commandFile);
            undoRedoService.Clear();
        }

        PublishMessagesOnWorkspaceInitialized();
    }

    private IWorkspace CreateEmptyWorkspace(string name, Type type)
    {
        return (IWorkspace) objectFactory.CreateObject(type, null, name);
    }

    private void RegisterExtensionConceptTypes(Assembly assembly, IExtension extension)
    {
        AddKnownFileDropExtensions(assembly);
    }

    /// <summary>
    /// Scans an assembly for public, non-abstract IConcept types that carry
    /// DropFileHandlerAttribute (inherited attributes included) and registers each file extension
    /// they declare.
    /// </summary>
    private void AddKnownFileDropExtensions(Assembly assembly)
    {
        var types = from t in assembly.GetTypes()
                    where t is { IsAbstract: false, IsPublic: true } && typeof(IConcept).IsAssignableFrom(t) && t.GetCustomAttributes(typeof(DropFileHandlerAttribute), true).Length > 0
                    select t;
        foreach (var type in types)
        {
            var attributes = type.GetCustomAttributes<DropFileHandlerAttribute>(true);
            foreach (var attribute in attributes)
            {
                foreach (var extension in attribute.FileExtensions)
                {
                    RegisterDropTypes(extension, type);
                }
            }
        }
    }

    private MemoryStream? GetMemoryCopyStreamOfFileWhereAllIdsOfTheListAreTextuallyReplaced(string templateFile, List<string> idList)
    {
        try
        {
            using var reader = new StreamReader(templateFile);
            var fileContent = reader.ReadToEnd();
            // Aggregate replaces one Id at a time with a Guid generated once for that Id, so all
            // its occurrences get the same value. For example, an Id appearing as a concept's Id
            // and in two references becomes one new Guid in all three places. A read failure is
            // traced and gives null.
            fileContent = idList.Aggregate(fileContent, (current, id) => current.Replace(id, Guid.NewGuid().ToString()));
            return new MemoryStream(Encoding.UTF8.GetBytes(fileContent));
        }
        catch (Exception e)
        {
            exceptionService.Trace(e);
        }

        return null;
    }

    /// <summary>
    /// Collects the text of every element named Id, in any namespace, below the root. A document
    /// without a root gives an empty list; a load failure is traced and gives null.
    /// </summary>
    private List<string>? GetListOfUsedIds(string templateFile)
    {
        try
        {
            var xmlDoc = XDocument.Load(templateFile);
            return xmlDoc.Root == null ? new List<string>() : (from node in xmlDoc.Root.Descendants() where node.Name.LocalName == "Id" select node.Value).ToList();
        }
        catch (Exception e)
        {
            exceptionService.Trace(e);
        }

        return null;
    }

    /// <summary>
    /// The folder is created even when no workspace is open, before the early return below.
    /// </summary>
    private void SaveCore(string filePath, SerializationFormat format = SerializationFormat.XML)
    {
        if (filePath is null)
        {
            throw new ArgumentNullException(nameof(filePath));
        }

        // ensure the directory exists
        var directory = Path.GetDirectoryName(filePath);
        if (directory is not null && !Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        if (currentWorkspace is null) return;
        // Variables are rebuilt from the scripting engine on every save. Only those holding a
        // Concept are kept, stored by concept path; all other variables are left out of the saved
        // file.
        currentWorkspace.OnSerializing();
        currentWorkspace.Variables.Clear();
        var variables = scriptingService.GetAllVariables();
        foreach (var variable in variables)
        {
            if (scriptingService.GetValue(variable) is Concept conceptVariable)
            {
                currentWorkspace.Variables.Add(new WorkspaceVariable
                                               {
                                                   Name = variable,
                                                   ConceptPath = conceptVariable.GetConceptPath()
                                               });
            }
        }
        // FileMode.Create truncates an existing file, and dependencies.json is then rewritten in
        // the same folder.
        using (FileStream fs = new(filePath, FileMode.Create, FileAccess.Write))
        {
            switch (format)
            {
                case SerializationFormat.XML:
                    serializationService.Serialize(currentWorkspace, fs, SerializationFormat.XML);
                    break;
                case SerializationFormat.JSON:
                    serializationService.Serialize(currentWorkspace, fs, SerializationFormat.JSON);
                    break;
            }
        }

        StoreDependencies(Path.GetDirectoryName(filePath));
    }

    private void CloseCore()
    {
        // Teardown order: pending updates are awaited before the journal closes, undo and
        // notifications are cleared, the lock is released, and OnClosing runs while
        // currentWorkspace is still set. Variables are then unbound and the selection cleared
        // before the field is nulled and OnClosed fires.
        if (currentWorkspace is null) return;
        this.TraceLocalizedLine(LocalizationKeys.ClosingWorkspace);
        this.TraceLine("");

        changeNotificationService.WaitOnUpdate();

        journalService.CloseJournal();
        undoRedoService.Clear();
        changeNotificationService.Clear();
        Unlock();
        OnClosing();
        currentWorkspace.UnbindVariables();
        SetSelectedConcepts(this, Array.Empty<IConcept>());
        currentWorkspace = null;
        OnClosed();
    }

    private void AddOrUpdateRecentWorkspaceItem(string path)
    {
        // The pin state of a matching existing entry is carried over, so reopening a pinned
        // workspace keeps it pinned. The match uses RecentWorkspaceItem.Equals.
        var recentWorkspaceItem = new RecentWorkspaceItem
                                  {
                                      FullPath = path,
                                      LastOpenedTime = DateTime.Now
                                  };
        var originalRecentWorkspace = recentWorkspacesService.GetRecentWorkspaceItems().FirstOrDefault(c => c.Equals(recentWorkspaceItem));
        if (originalRecentWorkspace is not null)
        {
            recentWorkspaceItem.IsPinned = originalRecentWorkspace.IsPinned;
        }

        recentWorkspacesService.AddOrUpdateRecentWorkspaceItem(recentWorkspaceItem);
    }

    /// <summary>
    /// Creates or truncates &lt;workspace&gt;.lock beside the workspace with no sharing, so
    /// F/Model.x is locked through F/Model.lock. Only after that succeeds is the previous lock
    /// released and the fields replaced, so a failed attempt keeps the old lock.
    /// </summary>
    private bool Lock(string path)
    {
        if (!LockWorkspaces)
        {
            return true;
        }

        try
        {
            var newLockPath = Path.ChangeExtension(path, ".lock");
            var newLockFile = File.Open(newLockPath, FileMode.Create, FileAccess.Write, FileShare.None);
            Unlock();
            lockPath = newLockPath;
            lockFile = newLockFile;
            return true;
        }
        catch (IOException)
        {
            // An IOException means the lock file could not be opened. Scripted sessions that will
            // not save on exit then go on without a lock, and any other exception type propagates.
            var sessionInfo = containerFacade.Resolve<ISessionInfo>();
            if (sessionInfo is { ScriptedMode: true, SaveWorkspaceOnExit: false })
            {
                return true;
            }
        }

        return false;
    }

    private void InitializeUndoRedo()
    {
        // Other IUndoRedoService implementations get no Modifiable.
        if (undoRedoService is UndoRedoService undoRedoServiceControl)
        {
            undoRedoServiceControl.Modifiable = GetCurrentWorkspace();
        }
    }

    /// <summary>
    /// Returns false once the lock is obtained, or when locking is off. While the lock cannot be
    /// obtained, the user is asked: Yes returns true, which makes OpenCore give up, and No tries
    /// the lock again and asks again if it still fails.
    /// </summary>
    private bool IsLocked(string path)
    {
        if (LockWorkspaces)
        {
            while (!Lock(path))
            {
                var workspaceName = Path.GetFileNameWithoutExtension(path);
                var appName = ApplicationUtilities.GetApplicationName();
                var message = this.FormatLocalizedString(LocalizationKeys.WorkspaceLocked, workspaceName, path, appName);
                var caption = appName;
                this.TraceLine(message);
                var dialogResult = messageBoxService.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dialogResult == DialogResult.Yes)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Both arguments are required. Ids are remapped and the name passed through the parent's
    /// SuggestConceptName before Add, and addHidden is passed on to OnAdded as
    /// suppressAutoVisibility.
    /// </summary>
    private void AddConcept(ICompositeConcept parent, IConcept concept, bool addHidden = false)
    {
        if (parent is null)
        {
            throw new ArgumentNullException(nameof(parent));
        }

        if (concept is null)
        {
            throw new ArgumentNullException(nameof(concept));
        }

        RemapConceptsIdAndRelations(concept as Concept);

        var conceptName = parent.SuggestConceptName(concept.Name);
        concept.Name = conceptName;

        parent.Add(concept);
        OnAdded(concept, addHidden);
    }

    /// <summary>
    /// A missing dependencies.json is not treated as an error; InitializeDependencies is called
    /// instead, and any other exception propagates.
    /// </summary>
    private void ReadDependencies(string? directory)
    {
        try
        {
            using (var fileStream = File.OpenRead(Path.Combine(directory, DependenciesFile)))
            {
                dependencyManager.ReadDependencies(fileStream);
            }
        }
        catch (FileNotFoundException)
        {
            dependencyManager.InitializeDependencies();
        }
    }

    /// <summary>
    /// A failure to open or deserialize is traced and gives null, as does a file whose root is not
    /// an IConceptTemplate.
    /// </summary>
    private IConceptTemplate? ImportConceptTemplate(string filePath)
    {
        try
        {
            using (FileStream fs = new(filePath, FileMode.Open, FileAccess.Read))
            {
                XmlSerializer xSerializer = new(typeof(ConceptTemplate));
                return xSerializer.Deserialize(fs) as IConceptTemplate;
            }
        }
        catch (Exception e)
        {
            exceptionService.Trace(e);
        }

        return null;
    }

    /// <summary>
    /// Builds concepts depth first. Each concept is deserialized from its stored XML, which holds
    /// no children; its data-source links are reset, its child templates are added under it, and
    /// only then is it added to parent. Each level goes through AddConcept, so every concept gets
    /// fresh Ids and a suggested name.
    /// </summary>
    private Concept? AddConceptByConceptTemplate(ICompositeConcept parent, ConceptTemplate conceptTemplate)
    {
        var conceptXml = conceptTemplate.ConceptXml;
        Concept? newConcept;
        using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(conceptXml)))
        {
            newConcept = serializationService.Deserialize(ms, SerializationFormat.XML) as Concept;
        }

        if (newConcept is null)
        {
            this.TraceError("Fail to create concept from file.");
            return null;
        }

        ApplyDataSourceTemplate(newConcept, conceptTemplate);
        ApplyPlottableDataSourceTemplate(newConcept, conceptTemplate);

        if (newConcept is IConceptFromTemplate newConceptFromTemplate)
        {
            newConceptFromTemplate.FromConceptTemplate = true;
        }

        AddChildConceptTemplates(newConcept, conceptTemplate);

        AddConcept(parent, newConcept);

        return newConcept;
    }

    /// <summary>
    /// A template keeps the kinds of data a referencer expects but not the links themselves. The
    /// types are copied when the concept also implements IDataSourceInfo, Source is reset to an
    /// empty reference, and both item sources are cleared.
    /// </summary>
    private static void ApplyDataSourceTemplate(Concept concept, ConceptTemplate conceptTemplate)
    {
        if (concept is not IDataSourceReferencer referencer)
        {
            return;
        }

        if (concept is IDataSourceInfo dataSourceInfo)
        {
            dataSourceInfo.SourcePropertyType = conceptTemplate.DataSourceReferencer.SourcePropertyType;
            dataSourceInfo.ItemsSourceType = conceptTemplate.DataSourceReferencer.ItemsSourceType;
            dataSourceInfo.SubItemsSourceType = conceptTemplate.DataSourceReferencer.SubItemsSourceType;
        }

        referencer.Source = new Reference<IDataSourceProvider>();
        referencer.ItemsSource = null;
        referencer.SubItemsSource = null;
    }

    /// <summary>
    /// Works like ApplyDataSourceTemplate, but for plottable data sources, reading the template's
    /// PlottableDataSourceReferencer.
    /// </summary>
    private static void ApplyPlottableDataSourceTemplate(Concept concept, ConceptTemplate conceptTemplate)
    {
        if (concept is not IPlottableDataSourceReferencer plottableDataSourceReferencer)
        {
            return;
        }

        if (concept is IDataSourceInfo dataSourceInfo)
        {
            dataSourceInfo.SourcePropertyType = conceptTemplate.PlottableDataSourceReferencer.SourcePropertyType;
            dataSourceInfo.ItemsSourceType = conceptTemplate.PlottableDataSourceReferencer.ItemsSourceType;
            dataSourceInfo.SubItemsSourceType = conceptTemplate.PlottableDataSourceReferencer.SubItemsSourceType;
        }

        plottableDataSourceReferencer.Source = new Reference<IPlottableDataSourceProvider>();
        plottableDataSourceReferencer.ItemsSource = null;
        plottableDataSourceReferencer.SubItemsSource = null;
    }

    /// <summary>
    /// Child templates are processed only when the new concept is composite; for any other concept
    /// they are ignored.
    /// </summary>
    private void AddChildConceptTemplates(Concept concept, ConceptTemplate conceptTemplate)
    {
        // visit all children
        if (concept is not ICompositeConcept compositeConcept)
        {
            return;
        }

        foreach (ConceptTemplate childConceptTemplate in conceptTemplate.Children)
        {
            _ = AddConceptByConceptTemplate(compositeConcept, childConceptTemplate);
        }
    }

    /// <summary>
    /// A missing file only traces a message and leaves the current workspace open. A lock the user
    /// gives up on also returns without changing anything.
    /// </summary>
    private void OpenCore(string path, string? commandInputFile = null)
    {
        if (!File.Exists(path))
        {
            this.TraceLocalizedLine(LocalizationKeys.WorkspaceNotFound, path);
            return;
        }

        if (IsLocked(path))
        {
            return;
        }

        // The previous lock file was released when the lock for the new path was taken in
        // IsLocked. The new lock is kept aside during Close so it stays held.
        var newLockFile = lockFile;
        var newLockPath = lockPath;
        lockFile = null;
        Close();
        lockFile = newLockFile;
        lockPath = newLockPath;
        this.TraceLine("");
        this.TraceLocalizedLine(LocalizationKeys.OpeningWorkspace, path);
 

        // Dependencies come from dependencies.json in the workspace folder, and the listed
        // extensions are loaded before the file is deserialized.
        ReadDependencies(Path.GetDirectoryName(path));
        var extensions = dependencyManager.LoadDependencies();
        LoadExtensions(extensions);

        using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            currentWorkspace = (IWorkspace) serializationService.Deserialize(fs, SerializationFormat.XML);
            // BuildingWorkspace loaded from old inputFileName will not have ScriptingLanguage set, setting to .js as default.
            journalFileExtension = currentWorkspace.ScriptingLanguage switch
            {
                ScriptingLanguage.JavaScript => JournalFileExtensionJavaScript,
                ScriptingLanguage.Python => JournalFileExtensionPython,
                _ => journalFileExtension
            };
        }

        // A null result releases the newly taken lock; the previous workspace has already been
        // closed by this point.
        if (currentWorkspace is null)
        {
            Unlock();
            return;
        }

        // Follows the same setup order as CreateCore, except that the language comes from the
        // loaded file and IsModified is cleared at the end.
        currentWorkspace.SetFileName(path);
        AddOrUpdateRecentWorkspaceItem(path);
        InitializeWorkspace();

        InitializeScriptingService();

        currentWorkspace.BindVariables();
        OpenJournal();
        InitializeUndoRedo();

        if (!string.IsNullOrWhiteSpace(commandInputFile))
        {
            try
            {
                // Undo transaction is turned off as entire workspace creation is skipped if the sem file is not existing.
                ExecuteCommandFile(commandInputFile, false);
            }
            catch (Exception e)
            {
                // The failure is traced with the messages of the flattened exception joined by new
                // lines, and opening continues.
                this.TraceError(LocalizationKeys.FailToExecuteCommandInputFile, string.Join(Environment.NewLine, e.Flatten().Select(x => x.Message)));
            }
        }

        // Referential lists are resolved after the command file has run, and IsModified is cleared
        // last so that these load steps leave the workspace unmodified.
        ResolveReferentialLists();

        currentWorkspace.IsModified = false;

        PublishMessagesOnWorkspaceInitialized();
    }

    /// <summary>
    /// Covers only the grandchildren of the workspace, i.e. the children of its direct children.
    /// The getters run with undo suspended on the workspace's own undo service.
    /// </summary>
    private void ResolveReferentialLists()
    {
        using (new UndoSuspensionScope(currentWorkspace.GetUndoRedoService()))
        {
            var allConcepts = currentWorkspace.GetChildren().SelectMany(c => c.GetChildren());
            foreach (var concept in allConcepts)
            {
                ResolveReferentialListProperties(concept);
            }
        }
    }

    /// <summary>
    /// Unlike ResolveReferences, this reads only ReferentialList&lt;&gt; properties;
    /// Reference&lt;&gt; properties are left alone.
    /// </summary>
    private static void ResolveReferentialListProperties(IRelationalObject relationalObject)
    {
        var properties = relationalObject.GetType().GetProperties();
        foreach (var propertyInfo in properties)
        {
            if (propertyInfo.PropertyType.IsGenericType && propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(ReferentialList<>))
            {
                _ = propertyInfo.GetMethod?.Invoke(relationalObject, null);
            }
        }
    }

    /// <summary>
    /// Passes two paths to the journal service: a new timestamped file and the main journal named
    /// after the workspace. For F/Model.x with JavaScript, these are
    /// F/Model_&lt;yyyy-MM-dd_HH-mm-ss&gt;.js and F/Model.js.
    /// </summary>
    private void OpenJournal()
    {
        if (currentWorkspace is null) return;
        // We need file names and journal names for current date/time
        var name = Path.GetFileNameWithoutExtension(currentWorkspace.GetFileName());
        var newJournalName = name + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
        var workspaceDirectory = Path.GetDirectoryName(currentWorkspace.GetFileName());
        if (workspaceDirectory is null)
        {
            return;
        }

        var newFile = Path.Combine(workspaceDirectory, newJournalName + journalFileExtension);
        var journalFile = Path.Combine(workspaceDirectory, name + journalFileExtension);
        this.TraceLocalizedLine(LocalizationKeys.CreatingJournal, newFile);
        journalService.CreateJournal(newFile, journalFile);
    }

    /// <summary>
    /// Looks only at the direct children of relationalObject and picks properties by type name, so
    /// any generic type whose name matches Reference`1 is treated as a reference.
    /// </summary>
    private static void RemapInternalReferences(IRelationalObject relationalObject, IReadOnlyDictionary<Guid, Guid> oldToNewIdDict)
    {
        foreach (var child in relationalObject.GetChildren())
        {
            var propertyInfos = child.GetType().GetProperties().Where(p => p.PropertyType.Name == typeof(Reference<>).Name).ToList();
            foreach (var propertyInfo in propertyInfos)
            {
                TryRemapReferenceProperty(child, propertyInfo, oldToNewIdDict);
            }
        }
    }

    /// <summary>
    /// Rewrites a reference whose target Id was renumbered into a new Reference&lt;T&gt; built with
    /// Parse(newId): a reference to old Id A becomes one to B when A maps to B. References to
    /// objects outside the renumbered set are not in the map and keep their target.
    /// </summary>
    private static void TryRemapReferenceProperty(object child, PropertyInfo propertyInfo, IReadOnlyDictionary<Guid, Guid> oldToNewIdDict)
    {
        var referenceObject = propertyInfo.GetValue(child, null);
        if (referenceObject is null)
        {
            return;
        }

        var propertyType = referenceObject.GetType();
        if (!propertyType.IsGenericType)
        {
            return;
        }

        var idPropery = propertyType.GetProperty("Id");
        if (idPropery == null)
        {
            return;
        }

        // The Id property is cast to Guid, so it must hold one.
        Guid id = (Guid) idPropery.GetValue(referenceObject, null);
        if (!oldToNewIdDict.TryGetValue(id, out var newId))
        {
            return;
        }

        var referenceType = propertyType.GetGenericArguments()[0];

        var newReferenceObject = typeof(Reference<>).MakeGenericType(referenceType)
                                                    .GetMethod(nameof(Reference<Concept>.Parse), [typeof(Guid)])
                                                    ?.Invoke(null, [newId]);
        if (newReferenceObject is not null)
            propertyInfo.SetValue(child, newReferenceObject);
    }

    private void HandleApplicationExited(ApplicationExitedMessage msg)
    {
        Close();
        this.TraceLocalizedLine(LocalizationKeys.ApplicationExited, msg.ExitCode);
    }

    /// <summary>
    /// Recursively captures a concept: its type name, its XML without the Children element, its
    /// data-source settings and one child template per child. Only one of the two referencer kinds
    /// is recorded, and IDataSourceReferencer takes precedence.
    /// </summary>
    private ConceptTemplate CreateConceptTemplate(Concept? concept)
    {
        if (concept is not null)
        {
            var result = new ConceptTemplate
                         {
                             ConceptTypeName = concept.GetType().FullName,
                             ConceptXml = GetConceptTemplateSerializedXml(concept)
                         };
            if (concept is IDataSourceReferencer dataSourceReferencer)
                result.DataSourceReferencer = new DataSourceReferencer(dataSourceReferencer);
            else if (concept is IPlottableDataSourceReferencer plottableDataSourceReferencer)
                result.PlottableDataSourceReferencer = new PlottableDataSourceReferencer(plottableDataSourceReferencer);

            // if the node as children collect those too
            if (concept is CompositeConcept compositeConcept)
            {
                // recurse each node and put result in the list
                foreach (var child in compositeConcept.Children)
                    result.Children.Add(CreateConceptTemplate(child));
            }

            return result;
        }

        throw new ArgumentNullException(nameof(concept));
    }


    /// <summary>
    /// Makes a deep copy by XML round trip. The copy keeps the original's Ids and name until it is
    /// added through AddConcept.
    /// </summary>
    private IConcept CreateConceptCopy(IConcept concept)
    {
        using (var stream = new MemoryStream())
        {
            serializationService.Serialize(concept, stream, SerializationFormat.XML);
            stream.Seek(0, SeekOrigin.Begin);
            return serializationService.Deserialize(stream, SerializationFormat.XML);
        }
    }

    /// <summary>
    /// Only the root's direct Children elements are removed, because child concepts are stored as
    /// separate templates. The stream is rewound before parsing.
    /// </summary>
    private string? GetConceptTemplateSerializedXml(IConcept concept)
    {
        using var stream = new MemoryStream();
        serializationService.Serialize(concept, stream, SerializationFormat.XML);
        if (stream.Position > 0)
        {
            stream.Position = 0;
        }

        var xElem = XElement.Load(stream);

        var xeToRemove = xElem.Elements().Where(e => e.Name.LocalName == "Children").ToList();
        foreach (var xe in xeToRemove)
        {
            xe.Remove();
        }

        return xElem.ToString();
    }

    /// <summary>
    /// The message carries currentWorkspace as it is when published, which is null for the Closed
    /// action.
    /// </summary>
    private void PublishWorkspaceChangedMessage(WorkspaceChangeAction action)
    {
        eventAggregator.Publish(new WorkspaceChangedMessage(action, currentWorkspace));
    }

    /// <summary>
    /// File.Create overwrites any existing dependencies.json in that folder.
    /// </summary>
    private void StoreDependencies(string? directory)
    {
        using var fileStream = File.Create(Path.Combine(directory, DependenciesFile));
        dependencyManager.StoreDependencies(fileStream);
    }

    /// <summary>
    /// Replaces the extension folder list, composes, and registers drop types from each
    /// IExtension's assembly. Drop types from an earlier composition stay registered.
    /// </summary>
    private void LoadExtensions(IEnumerable<string> extensions)
    {
        extensionService.ExtensionFolders = extensions.ToArray();
        extensionService.Compose();
        foreach (var workspaceExtension in extensionService.Get<IExtension>())
        {
            var extensionAssembly = workspaceExtension.GetType().Assembly;
            RegisterExtensionConceptTypes(extensionAssembly, workspaceExtension);
        }
    }

    /// <summary>
    /// The scripting service and the script builder are each switched to the workspace's language
    /// when they support language selection.
    /// </summary>
    private void InitializeScriptingService()
    {
        if (scriptingService is IScriptingLanguageSelector scriptingLanguageSelector)
        {
            scriptingLanguageSelector.ScriptingLanguage = currentWorkspace.ScriptingLanguage;
        }

        if (scriptBuilder is IScriptingLanguageSelector scriptBuilderLanguageSelector)
        {
            scriptBuilderLanguageSelector.ScriptingLanguage = currentWorkspace.ScriptingLanguage;
        }
    }

    /// <summary>
    /// Opened is published before WorkspaceLoaded; the latter reaches HandleWorkspaceLoaded, which
    /// the constructor subscribed.
    /// </summary>
    private void PublishMessagesOnWorkspaceInitialized()
    {
        eventAggregator.Publish(new WorkspaceChangedMessage(WorkspaceChangeAction.Opened, currentWorkspace));
        eventAggregator.Publish(new WorkspaceLoadedMessage());
    }

    /// <summary>
    /// Result concepts are refreshed after load. On a UI thread (one with a synchronization
    /// context), this is done on a worker thread so the UI thread is not blocked while waiting on
    /// updates.
    /// </summary>
    private void HandleWorkspaceLoaded(WorkspaceLoadedMessage message)
    {
        // Only ExecutableConcept descendants are refreshed; with none, or no workspace, nothing
        // happens.
        var resultConcepts = currentWorkspace?.GetDescendants<ExecutableConcept>(false).ToList();
        if (resultConcepts.IsNullOrEmpty())
        {
            return;
        }

        if (SynchronizationContext.Current == null)
        {
            RequestExtraResultConceptUpdate(resultConcepts);
        }
        else
        {
            Task.Run(() => RequestExtraResultConceptUpdate(resultConcepts));
        }
    }

    /// <summary>
    /// First waits for the updates the load started, timed as initial updates. It then requests an
    /// update for each result concept while notifications are suspended, resumes and waits again,
    /// timed as additional updates.
    /// </summary>
    private void RequestExtraResultConceptUpdate(List<ExecutableConcept> resultConcepts)
    {
        var cnsControl = changeNotificationService as IChangeNotificationServiceControl;
        
        using (telemetryLogger.LogInitialUpdatesCompleted())
            cnsControl?.WaitOnUpdate();

        using (telemetryLogger.LogAdditionalUpdatesCompleted())
        {
            cnsControl?.Suspend();

            resultConcepts.ForEach(r => cnsControl?.RequestUpdate(r));

            cnsControl?.Resume();
        
            cnsControl?.WaitOnUpdate();
        }
    }

    /// <summary>
    /// Writes the subtree of root as a script, creating the folder if needed and overwriting the
    /// file; a null root does nothing. The product name and version come from the entry assembly,
    /// or from this class's assembly when there is none.
    /// </summary>
    private void SaveAsCleanJavaScriptCore(IConcept? root, string filePath)
    {
        if (root is null) return;
        // ensure the directory exists
        var directory = Path.GetDirectoryName(filePath);
        if (directory is not null && !Directory.Exists(directory))
        {
            _ = Directory.CreateDirectory(directory);
        }

        using var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
        var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetAssembly(this.GetType());
        var appName = assembly.GetProductName();
        var appVersion = assembly.GetSesamVersionString();
        javaScriptExportService.Export(root as IScriptableObject, fs, appName, appVersion);
    }


    /// <summary>
    /// A variable named after the concept is bound only when that name is free, so an existing
    /// variable with the same name keeps its value.
    /// </summary>
    private void OnAdded(IConcept concept, bool suppressAutoVisibility = false)
    {
        if (!scriptingService.HasVariable(concept.Name))
        {
            scriptingService.BindVariable(concept.Name, concept);
        }
        
        eventAggregator.Publish(new ConceptAddedMessage(concept, suppressAutoVisibility));
    }

    /// <summary>
    /// Gives the concept a new Id, renumbers the relations below it, then points internal
    /// references at the new Ids.
    /// </summary>
    private static void RemapConceptsIdAndRelations(Concept? concept)
    {
        if (concept is null)
        {
            return;
        }

        Dictionary<Guid, Guid> oldToNewIdDict = new();
        concept.Id = Guid.NewGuid();

        var children = concept.FindAll<IRelationalObject>().ToList();
        foreach (var child in children)
        {
            // Each relation is detached before its Id changes and reattached afterwards in the
            // original order, so its parent never holds it while the Id is being replaced. Every
            // old Id is recorded with its new value for RemapInternalReferences.
            List<RelationalObject> relationsToKeep = new();
            while (child.GetChildren().Any())
            {
                var grandChild = child.GetChildren().First();
                if (grandChild is not RelationalObject relationalObject)
                {
                    continue;
                }

                child.RemoveChild(relationalObject);
                var oldGuid = relationalObject.Id;
                relationalObject.Id = Guid.NewGuid();
                relationsToKeep.Add(relationalObject);
                oldToNewIdDict.Add(oldGuid, relationalObject.Id);
            }

            foreach (var relationalObject in relationsToKeep)
            {
                child.AddChild(relationalObject);
            }
        }

        RemapInternalReferences(concept, oldToNewIdDict);
    }

    /// <summary>
    /// Does nothing when locking is off or no lock is held. Otherwise the lock file is closed and
    /// then deleted, and the handle field is cleared.
    /// </summary>
    private void Unlock()
    {
        if (!LockWorkspaces)
        {
            return;
        }

        if (lockFile is not null)
        {
            lockFile.Close();
            File.Delete(lockPath);
            lockFile = null;
        }
    }

    private enum LocalizationKeys
    {
        ApplicationExited,
        ClosingWorkspace,
        CreatingWorkspace,
        OpeningWorkspace,
        WorkspaceCannotBeDeleted,
        WorkspaceFolderExists,
        WorkspaceNotFound,
        CreatingJournal,
        CreatingLog,
        NoWorkspace,
        WorkspaceArchived,
        CreatedBackup,
        WorkspaceLocked,
        FailToExecuteCommandInputFile,
        CannotPasteClipboardIsEmpty,
        CannotPasteInvalidClipboardData,
        CannotPasteInvalidTarget
    }
}
