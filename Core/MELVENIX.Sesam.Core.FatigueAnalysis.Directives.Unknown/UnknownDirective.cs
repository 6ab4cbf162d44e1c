/*
 * Directive implementing IUnknownable that keeps a name and a list of parameter strings, with no
 * overrides.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Unknown;

public class UnknownDirective : ExecutionDirective<IUnknownable>, IUnknownable
{
    public string Name { get; set; }
    public List<string> Params { get; set; }
}
