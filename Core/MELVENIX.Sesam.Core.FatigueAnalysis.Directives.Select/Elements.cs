/*
 * Selectable ELEMENTS directive holding one filter-and-selection criteria object; ToString returns
 * empty, dropping the base text.
 */
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public class Elements : ExecutionDirective<ISelectable>, ISelectable
{
    public ElementsSelectionCriteria ElementsSelectionCriteria { get; set; }

    public override string GetMoniker() => "ELEMENTS";

    public override string ToString() => string.Empty;
}
