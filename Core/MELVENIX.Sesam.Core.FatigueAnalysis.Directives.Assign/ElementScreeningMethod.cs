/*
 * Assignable directive holding one check-point element screening method; moniker and text come
 * from the base directive.
 */
using MELVENIX.Sesam.Core.Directives;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;

public class ElementScreeningMethod : ExecutionDirective<IAssignable>, IAssignable
{
    public CoreDefinitions.SesamFatigueCheckPointElementMethod Method { get; set; }
}
