namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;

using MELVENIX.Sesam.Core.Directives;

/// <summary>
/// This keyword assigns welding normal lines to elements.
/// </summary>
public class WeldNormalLineToElementDirective : ExecutionDirective<IAssignable>, IAssignable
{
    private string? elementName = "DEFAULT";

    /// <summary>
    /// Element selection strategy
    /// </summary>
    public WeldNormalLineToElementSelection Selection { get; set; } = WeldNormalLineToElementSelection.Default;

    /// <summary>
    /// Gets or sets the mode of assignment.  Set to a numerical id to make it refer
    /// to a single fe model element. Set to a name to make it refer to a named
    /// group of fe model elements.
    /// </summary>
    /// <remarks>
    /// The default value is DEFAULT.
    /// </remarks>
    public string? ElementName
    {
        get => elementName;
        set
        {
            // A numeric string is taken as an element id before the DEFAULT test, so a group name
            // made only of digits cannot be selected through this setter.
            if (int.TryParse(value, out int result))
            {
                ElementId = result;
                elementName = value;
                Selection = WeldNormalLineToElementSelection.ElementId;
            }
            else if (string.Compare(value, "DEFAULT", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                Selection = WeldNormalLineToElementSelection.Default;
                elementName = "DEFAULT";
            }
            else
            {
                Selection = WeldNormalLineToElementSelection.ElementSet;
                elementName = value;
            }
        }
    }

    /// <summary>
    /// Gets or sets the id of the  fe model element.
    /// </summary>
    public int ElementId { get; set; }

    /// <summary>
    /// The name of *SCREENING* welding normal line
    /// </summary>
    public string? WnlName { get; set; }
    /// <summary>
    /// Gets the moniker used for SESAM directive of this type. This is mostly used as
    /// a debugging aid.
    /// </summary>
    public override string GetMoniker() => "WELD-NORMAL-LINE-TO-ELEMENT";

    public override string ToString()
    {
        // Writes the stored name, not ElementId, so an ElementId set directly without ElementName
        // does not appear in the text.
        return $"ASSIGN WELD-NORMAL-LINE-TO-ELEMENT {elementName} {WnlName}";
    }
}
