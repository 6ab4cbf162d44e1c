/*
 * Assignable directive holding the element screening sector method, which starts at Method2 unless
 * the caller sets another.
 */
using MELVENIX.Sesam.Core.Directives;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;

public class ElementScreeningSectorMethod : ExecutionDirective<IAssignable>, IAssignable
{
    public CoreDefinitions.SesamFatigueSectorMethod Method { get; set; } = CoreDefinitions.SesamFatigueSectorMethod.Method2;
}
