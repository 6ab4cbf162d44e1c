/*
 * Define directive choosing between the Continuous and Sniped support options and writing the
 * chosen keyword after the base text.
 */
using MELVENIX.Sesam.Core.Directives;
using static MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define.BucklingSupportTypeOptions;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;

#region Buckling Support Type

#region Enums
/// <summary>
/// Option for buckling support type 
/// </summary>
public enum BucklingSupportTypeOptions
{
    Continuous,
    Sniped,
}
#endregion

/// <summary>
/// A Define Buckling support type directive.
/// </summary>
public class BucklingSupportTypeDirective : ExecutionDirective<IDefinable>, IDefinable
{
    public BucklingSupportTypeOptions BucklingSupportTypeOption { get; set; }

    public override string GetMoniker()
    {
        return "BUCKLING-SUPPORT-TYPE";
    }

    public override string ToString()
    {
        string option;
        // Only Sniped writes SNIPED; Continuous, which is also the value of a new instance, and
        // any value cast outside the enum write CONTINUOUS.
        if(BucklingSupportTypeOption == Sniped)
        {
            option = "SNIPED";
        }
        else
        {
            option = "CONTINUOUS";
        }
        return $"{base.ToString()} {option}";
    }
}
#endregion
