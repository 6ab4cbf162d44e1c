/*
 * Inclusive bounds and default used by the MaxDegreeOfParallelism option's range check.
 */
namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.CLI;

public class MaxDegreeOfParallelism
{
    public const int MinValue = 1;
    public const int MaxValue = 8;
    public const int Default = 4;
}
