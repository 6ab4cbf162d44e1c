/*
 * Holds the outcome of a file-creation step as a success flag, messages and file paths to upload,
 * built either from ready lists or from one message and an optional single file.
 */
namespace MELVENIX.Sesam.Insight.Integrator.Upload;
public record FileCreationResult
{
    public bool IsSuccess { get; init; }
    public List<string> Messages { get; init; }
    public List<string> FilesToUpload { get; init; }

    public FileCreationResult(bool isSuccess, List<string> messages, List<string> filesToUpload)
    {
        IsSuccess = isSuccess;
        Messages = messages;
        FilesToUpload = filesToUpload;
    }

    public FileCreationResult(bool isSuccess, string message, string? fileToUpload = null)
    {
        IsSuccess = isSuccess;
        Messages = new List<string> { message };
        FilesToUpload = new List<string>();
        // A null or whitespace-only path is skipped, leaving FilesToUpload empty rather than
        // holding a blank entry.
        if (!string.IsNullOrWhiteSpace(fileToUpload))
        {
            FilesToUpload.Add(fileToUpload);
        }
    }
}
