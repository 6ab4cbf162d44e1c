/*
 * Define directive whose only option value is AllJoints. ToString builds "DEFINE BEAM-SPLIT
 * STRUCTURE ALL-JOINTS" from GetMoniker directly, and both branches of its test write ALL-JOINTS.
 */
using MELVENIX.Sesam.Core.Directives;
using static MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define.BeamSplitStructureOptions;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;

#region Beam Split

#region Enums
/// <summary>
/// Option for beam split structure
/// </summary>
public enum BeamSplitStructureOptions
{
    AllJoints,
}
#endregion

/// <summary>
/// A Define Beam Split directive.
/// </summary>
public class BeamSplitDirective : ExecutionDirective<IDefinable>, IDefinable
{
    public BeamSplitStructureOptions BeamSplitStructureOption { get; set; }

    public override string GetMoniker()
    {
        return "BEAM-SPLIT";
    }

    public override string ToString()
    {
        string option;
        if(BeamSplitStructureOption == BeamSplitStructureOptions.AllJoints)
        {
            option = "ALL-JOINTS";
        }
        else
        {
            option = "ALL-JOINTS";
        }
        // The prefix is written here by hand, so whatever base.ToString() would produce is not
        // part of this text.
        return $"DEFINE {this.GetMoniker()} STRUCTURE {option}";
    }

}
#endregion
