/*
 * Read-only header that exposes the timestamp, program and workspace as plain strings.
 */
namespace MELVENIX.Sesam.Sif.Json
{
    public interface ISifHeaderJson
    {
        string TimeStamp { get; }
        string Program { get; }
        string Workspace { get; }
    }
}
