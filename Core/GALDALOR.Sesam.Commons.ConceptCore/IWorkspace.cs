using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;
using OBBEBEX.Sigma.ApplicationCore;
using System.Collections.Generic;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Responsibility:Interface of workspace object
/// 
/// Workspace object is responsible for managing one workspace.
/// After workspace is initialized state is changed to be open and after workspace is closed it's state is changed to be 
/// closed.
/// </summary>
public interface IWorkspace : IConcept, IModifiableObject
{
    /// <summary>
    /// The startup directory used in the Input container
    /// </summary>
    string StartupDirectory { get; set; }

    /// <summary>
    /// Runtime variables used in the workspace
    /// </summary>
    List<WorkspaceVariable> Variables { get; }

    /// <summary>
    /// The scripting language used for this workspace's scripts.
    /// </summary>
    ScriptingLanguage ScriptingLanguage { get; set; }

    /// <summary>
    /// Returns the name of the file defining the workspace.
    /// </summary>
    /// 
    /// <returns>The file name.</returns>
    string GetFileName();

    /// <summary>
    /// The generic find algorithm to find a concept based in the provided predicate
    /// </summary>
    /// <param name="predicate">Predicate to search for concepts</param>
    /// <returns>Concept fullfilling the predicate</returns>
    IConcept Find(System.Predicate<IConcept> predicate);

    /// <summary>
    /// Initialize workspace.
    /// </summary>
    /// <param name="workspaceServiceConfiguration">The configuration to initialize the workspace</param>
    void InitializeWorkspace(WorkspaceServiceConfiguration workspaceServiceConfiguration);

    /// <summary>
    /// Sets the name of the file where the workspace data is stored.
    /// 
    /// This function is used internally by the <see cref="IWorkspaceService"/>.
    /// </summary>
    void SetFileName(string filename);
    /// <summary>
    /// Sets up the workspace contents from its template.
    /// </summary>
    void InitializeTemplate();
    /// <summary>
    /// These accessors return the services attached to this workspace, so callers do not have to
    /// resolve them separately.
    /// </summary>
    IJournalService GetJournalService();
    IScriptBuilder GetScriptBuilder();
    IScriptingService GetScriptingService();
    IEntitlementService GetLicenceService();
    IUndoRedoService GetUndoRedoService();
    IEventAggregator GetEventAggregator();
    IExceptionService GetExceptionService();
    IProcessService GetProcessService();
    /// <summary>
    /// fileName is the input unit definition file to apply.
    /// </summary>
    void SetInputUnits(string fileName);
    /// <summary>
    /// Applies the values stored in the preferences service to this workspace.
    /// </summary>
    void InitializeFromPreferences(IPreferencesService thePreferenceService);
    /// <summary>
    /// Returns the display unit used for the given quantity type.
    /// </summary>
    string GetDisplayUnit(System.Type type);
    CompositeConcept FirstValidParent(System.Type type);
    IContainerFacade GetContainerFacade();
}
