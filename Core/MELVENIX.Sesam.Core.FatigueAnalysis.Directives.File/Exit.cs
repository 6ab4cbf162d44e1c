/*
 * File directive with moniker EXIT; its ToString returns an empty string, dropping any base
 * directive text.
 */
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.File;

public class Exit : ExecutionDirective<IFileable>, IFileable
{
    public override string GetMoniker() => "EXIT";

    public override string ToString() => string.Empty;
}
