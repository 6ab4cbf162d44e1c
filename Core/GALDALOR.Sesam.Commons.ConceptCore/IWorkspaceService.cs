using System;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using OBBEBEX.Sigma.ConceptCore.ViewSettings;
using OBBEBEX.Sigma.ApplicationCore;
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Defines the interface required by the workspace service, 
///     
/// responsibility: Interface for managing workspace model (create/open/save/delete). and functionality 
///     
/// concepts.
/// </summary>
public interface IWorkspaceService
{
    /// <summary>
    /// Call this before Paste to check that the target can accept the paste.
    /// </summary>
    bool CanPaste(ICompositeConcept target);
    void Close();
    void CopyToClipboard(List<IConcept> concepts);
    /// <summary>
    /// index is the position among the target's children where the copy goes.
    /// </summary>
    void Copy(IConcept concept, ICompositeConcept target, int index);
    void Paste(ICompositeConcept target);
    IWorkspace GetCurrentWorkspace();
    /// <summary>
    /// Every argument after name is optional. Null or the default value means the parameter was not
    /// supplied.
    /// </summary>
    void Create(Type workspaceType, string location, string folderName, string name, string templateFile = null, string inputUnitFile = null, string workspaceExtension = null, string commandFile = null, ScriptingLanguage scriptingLanguage = default);
    /// <summary>
    /// undoTransaction defaults to true, so the file's commands run inside an undo transaction
    /// unless the caller turns it off.
    /// </summary>
    void ExecuteCommandFile(string filePath, bool undoTransaction = true);
    void Open(string workspacePath, string commandInputFile = null);
    void Import(string resource);
    void Save();
    void SaveAsCommandFile(IConcept concept, string filePath);
    void SaveAsScript(string filePath);
    void SaveTemplate(string fileName);
    /// <summary>
    /// Creates a concept of the given type under parent. If defaultName is null, no name is
    /// supplied. suppressAutoVisibility defaults to false.
    /// </summary>
    IConcept CreateConcept(Type type, IConcept parent, string defaultName = null, bool suppressAutoVisibility = false);
    void DeleteConcept(IConcept concept);
    void SetConceptVisibility(IConcept concept, Visibility visible);
    void SetSelectedConcepts(object sender, IEnumerable<IConcept> selectedConceptsToBeSet);
    /// <summary>
    /// Tuples are matched by position: (CpwId, MemberId, BrowserId), in the order GetSelectedParts
    /// returns them.
    /// </summary>
    void SetSelectedParts(List<(int, int, int)> selectedPartsToBeSet);
    List<(int CpwId, int MemberId, int BrowserId)> GetSelectedParts();
    IEnumerable<IConcept> GetSelectedConcepts();
    void Archive(string fileName);
    /// <summary>
    /// Gets a unique (untitled_<i>n</i>) workspace name for the given location, to prevent accidental overwrite.
    /// </summary>
    /// <param name="location"></param>
    /// <returns>String containing a file path that ends with a unique file name, which can be used when creating a new default workspace.</returns>
    string GetNextFreeNewWorkspaceName(string location);
    /// <summary>
    /// Raised after the workspace has closed.
    /// </summary>
    event Action Closed;

    /// <summary>
    /// Indicates if the workspace service should throw exceptions (when error occurs is executeCommands) if executing command files. The alternative
    /// is to handle errors internally (silently) and let the polling mechanism report/dectect command failures by the
    /// appearance (and content) of a `failed`-suffixed instance of the scripting file.
    /// </summary>
    bool ThrowExceptions { get; set; }

    /// <summary>
    /// Indicates if a workspace is being opened. Used in the concept serialization process, to fix potentially legacy format concept members.
    /// </summary>
    bool IsOpeningWorkspace { get; set; }

    /// <summary>
    /// Indicates if the currently opened workspace has been modified.
    /// </summary>
    bool IsModified();

    /// <summary>
    /// ExportAsTemplate writes a concept to a template file, and ImportTemplate adds one under
    /// parentConcept.
    /// </summary>
    void ExportAsTemplate(IConcept concept, string filePath);
        
    IConcept ImportTemplate(ICompositeConcept parentConcept, string filePath);

    /// <summary>
    /// Associates a dropped file extension with a concept type. GetDropConceptType looks the type
    /// up.
    /// </summary>
    void RegisterDropTypes(string extension, Type conceptType);

    Type GetDropConceptType(string ext);

    /// <summary>
    /// Save workspace and restart workspace 
    /// </summary>
    void SaveAndRestart();
    
    /// <summary>
    /// Execute a workspace scripting command
    /// </summary>
    /// <param name="currentCommand">The script command to be executed</param>
    /// <param name="options">Options for the execution of the provided command</param>
    object ExecuteScript(string currentCommand, ScriptExecutionOptions options);

    /// <summary>
    /// Executes the action specified by the given delegate with notifications suppressed. That is, the delegate should <i>not</i>
    /// cause any notification events to be raised (such as execution state for any concept).
    /// </summary>
    void ExecuteWithSuspendedNotifications(Action action);

    /// <summary>
    /// Opens an undo scope that records a method call on instance. Disposing the scope ends it.
    /// </summary>
    UndoTransactionScope BeginInvokeMethodUndoScope(string assignTo, IScriptableObject instance, string methodName, object[] arguments);

    bool LockWorkspaces { get; set; }
}
