namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Interface for handling dragging and dropping files from windows explorer on to the shell files.
/// When a file is dropped the method TryDropFile will be invoked.
/// </summary>
public interface IDropFileHandler
{
    /// <summary>
    /// Handle the file when it is dropped. The file will be handled depending on file type.
    /// <param name="droppedFilePath">Path to the droppedFile.</param>
    /// <param name="upperInvariantFileExtension">Extension of the file upper invariant.</param>
    /// </summary>
    void HandleFileDrop(string droppedFilePath, string upperInvariantFileExtension);
}
