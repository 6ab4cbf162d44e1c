namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;

using MELVENIX.Sesam.Core.Directives;

/// <summary>
/// Assigns *SCREENING* welding normal lines to a given checkpoint set
/// </summary>
public class WeldNormalLineToCheckpointSetDirective : ExecutionDirective<IAssignable>, IAssignable
{
    private string? checkpointSetName;

    /// <summary>
    /// Checkpoint set selection strategy
    /// </summary>
    public WeldNormalLineToCheckpointSetSelection Selection { get; set; } = WeldNormalLineToCheckpointSetSelection.Default;

    /// <summary>
    /// The name of checkpoint set file, otherwise DEFAULT value.
    /// </summary>
    public string? CheckpointSetName 
    {
        get => checkpointSetName;
        set 
        {
            // Unlike the element directives there is no numeric branch, so "12" is stored as a
            // checkpoint set name. Any casing of "default" is stored as DEFAULT.
            if (string.Compare(value, "DEFAULT", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                Selection = WeldNormalLineToCheckpointSetSelection.Default;
                checkpointSetName = "DEFAULT";
            }
            else
            {
                Selection = WeldNormalLineToCheckpointSetSelection.CheckpointSet;
                checkpointSetName = value;
            }
        }
    }

    /// <summary>
    /// The name of *SCREENING* welding normal line
    /// </summary>
    public string? WnlName { get; set; }

    /// <summary>
    /// Gets the moniker used for SESAM directive of this type. This is mostly used as
    /// a debugging aid.
    /// </summary>
    public override string GetMoniker() => "WELD-NORMAL-LINE-TO-ELEMENT-SCREENING-CHECKPOINT-SET";

    public override string ToString()
    {
        // Writes the private field, which is null until CheckpointSetName is set; Selection still
        // defaults to Default, so a null field is written as DEFAULT.
        return $"ASSIGN WELD-NORMAL-LINE-TO-ELEMENT-SCREENING-CHECKPOINT-SET {checkpointSetName ?? "DEFAULT"} {WnlName}";
    }
}
