/*
 * Read-only source location of a command: its line number and statement text.
 */
namespace MELVENIX.Sesam.Core
{
    public interface ICommandContext
    {
        int Line { get; }

        string Statement { get; }
    }
}
