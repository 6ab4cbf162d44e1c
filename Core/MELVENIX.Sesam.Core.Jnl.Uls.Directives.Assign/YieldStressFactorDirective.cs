/*
 * Assign directive for a yield stress usage factor scaling and the target it applies to. Setting
 * ElementName classifies the text as an element id, the DEFAULT keyword or an element set name,
 * and updates Selection to match. ToString writes only the scaling value after the base text.
 */
using MELVENIX.Sesam.Core.Directives;
using System.Globalization;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;

#region Yield stress factor

#region Enums

/// <summary>
/// Option for yield stress factor selection
/// </summary>
public enum YieldStressFactorSelection
{
    Default,
    ElementId,
    ElementSet
}

#endregion

/// <summary>
/// A Assign Yield Stress Factor directive.
/// </summary>
public class YieldStressFactorDirective : ExecutionDirective<IAssignable>, IAssignable
{
    public double UsageFactorScaling { get; set; }

    public YieldStressFactorSelection Selection { get; set; }

    private string elementName;
    public string ElementName
    {
        get
        {
            return this.elementName;
        }
        set
        {
            int intParse;
            // Example: "12" sets ElementId to 12 and Selection to ElementId; "default" in any
            // letter case is stored as "DEFAULT"; "DECK" or null falls to the element set branch.
            // ElementId is left unchanged by the other two branches, and setting Selection
            // directly afterwards does not change the stored name.
            if(int.TryParse(value, out intParse))
            {
                this.ElementId = intParse;
                this.elementName = value;
                this.Selection = YieldStressFactorSelection.ElementId;
            }
            else if(string.Compare(value, "DEFAULT", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                this.Selection = YieldStressFactorSelection.Default;
                this.elementName = "DEFAULT";
            }
            else
            {
                this.Selection = YieldStressFactorSelection.ElementSet;
                this.elementName = value;
            }
        }
    }

    public int ElementId { get; set; }

    public override string GetMoniker()
    {
        return "YIELD-STRESS-FACTOR";
    }

    public override string ToString()
    {
        return base.ToString() + " " + this.UsageFactorScaling.ToString(CultureInfo.InvariantCulture);
    }
}
#endregion
