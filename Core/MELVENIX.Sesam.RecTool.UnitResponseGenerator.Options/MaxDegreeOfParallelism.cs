/*
 * Bounds and default for parallelism; the default of 4 lies within 1 to 8.
 */
namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;

public class MaxDegreeOfParallelism
{
    public const int MinValue = 1;
    public const int MaxValue = 8;
    public const int Default = 4;
}
