using System.Collections.Generic;
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

/// <summary>
/// Define the ICreatable (in Script Analysis) checkpoint set that binds a name to a list
/// of checkpoint ID tokens. Tokens may be literal IDs, ranges (e.g. <c>"5-10"</c>), or
/// the keyword <c>ALL</c>; expansion is performed by
/// <see cref="MELVENIX.Sesam.Core.FatigueAnalysis.Helpers.CheckpointSetTokenExpander"/>.
/// </summary>
public class ElementScreeningCheckpointSetDefinitionDirective : ExecutionDirective<ICreatable>, ICreatable
{
    /// <summary>Name the set will be referenced by downstream directives.</summary>
    public string Name { get; set; }

    /// <summary>
    /// Token list following the set name on the directive line. Each token is either
    /// a numeric string (single ID), a range string of the form <c>"start-end"</c>,
    /// or the keyword <c>ALL</c>.
    /// </summary>
    public IReadOnlyList<string> CheckpointIdTokens { get; set; }

    /// <summary>
    /// Set name and token list follow this keyword on the directive line.
    /// </summary>
    public override string GetMoniker() => "ELEMENT-SCREENING-CHECKPOINT-SET";

    public override string ToString()
    {
        // A null token list prints nothing after the name; tokens are written back verbatim, not
        // expanded.
        var tokens = CheckpointIdTokens == null ? string.Empty : string.Join(" ", CheckpointIdTokens);
        return $"{base.ToString()} {Name} {tokens}";
    }
}
