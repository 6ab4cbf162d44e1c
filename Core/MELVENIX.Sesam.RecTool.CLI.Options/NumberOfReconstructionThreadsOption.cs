/*
 * Holds the default reconstruction thread count, which is one.
 */
namespace MELVENIX.Sesam.RecTool.CLI.Options;

public class NumberOfReconstructionThreadsOption
{
    public const int Default = 1;
}
