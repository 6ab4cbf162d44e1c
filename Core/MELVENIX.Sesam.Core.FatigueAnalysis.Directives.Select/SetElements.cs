/*
 * Selectable directive that names a selection and holds its criteria, with moniker "SET ELEMENTS",
 * which contains a space; ToString returns empty.
 */
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public class SetElements : ExecutionDirective<ISelectable>, ISelectable
{
    public string SelectionName { get; set; }
    public ElementsSelectionCriteria ElementsSelectionCriteria { get; set; }

    public override string GetMoniker() => "SET ELEMENTS";

    public override string ToString() => string.Empty;
}
