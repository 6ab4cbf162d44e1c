/*
 * Contract for workspace actions started from the user interface, such as create, open, close with
 * a prompt, import, archive, and saving as a template or command file.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Workspace operations initiated from the user interface.
/// </summary>
public interface IPresentationWorkspaceService
{
    bool CloseWithPrompt();

    void Create();

    void Open();

    void Open(string workspace);

    void ExecuteCommandFile();

    void SaveAsCommandFile(IConcept currentConcept);

    void SaveAsTemplate();

    void ArchiveWorkspace();

    bool CanImport();

    void Import();

    void RegisterCustomImportHandler(ImportHandler handler);
}
