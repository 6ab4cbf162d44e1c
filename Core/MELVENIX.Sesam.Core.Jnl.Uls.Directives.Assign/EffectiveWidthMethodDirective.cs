/*
 * Assign directive carrying an effective width method number that may only be 1 or 2; ToString
 * appends that number after the base text, formatted with the invariant culture.
 */
using MELVENIX.Sesam.Core.Directives;
using System.Globalization;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;

#region Effective width method
/// <summary>
/// A Assign Effective Width Method directive.
/// </summary>
public class EffectiveWidthMethodDirective : ExecutionDirective<IAssignable>, IAssignable
{
    private int method;

    public int Method
    {
        get { return method; }
        set
        {
            // A new instance keeps the field at 0 until this setter runs, so ToString prints 0 for
            // a method that was never set.
            if(value != 1 && value != 2)
            {
                throw new ArgumentOutOfRangeException(nameof(value), 
                    $"The effective width method must be either 1 or 2, but was {value}");
            }
            method = value;
        }
    }

    public override string GetMoniker()
    {
        return "EFFECTIVE-WIDTH-METHOD";
    }

    public override string ToString()
    {
        return base.ToString() + " " + this.Method.ToString(CultureInfo.InvariantCulture);
    }
}
#endregion
