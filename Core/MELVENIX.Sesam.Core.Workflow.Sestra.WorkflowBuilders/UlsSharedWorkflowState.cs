/*
 * Holds the material factor, load case selection and output configuration passed to every run
 * builder, with flags telling whether the material factor and the selection are currently in
 * effect.
 */
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;
using MELVENIX.Sesam.Core.Messages;


namespace MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;

public class UlsSharedWorkflowState
{
    public Sesam.Core.Jnl.Uls.Directives.Assign.MaterialFactorDirective? MaterialFactorDirective { get; set; } 
    public bool MaterialFactorDirectiveIsAssigned { get; set; } = false;

    public MELVENIX.Sesam.Core.Messages.ResultOutputConfiguration? OutputConfiguration { get; set; } = null;

    // Logical Store for LC Selection
    public Sesam.Core.Jnl.Uls.Directives.Select.LoadCaseSelectionDirective? LoadCaseSelectionDirective { get; set; } = null;
    public bool LoadCaseSelectionDirectiveIsDefined { get; set; } = false;

    /// <summary>
    /// Only the flags are reset and the directive objects remain. GetLoadCasesFromDirective ignores
    /// a selection whose flag is false, and the next load case selection replaces the old object.
    /// </summary>
    public void ClearSharedDirectives()
    {
        MaterialFactorDirectiveIsAssigned = false;
        LoadCaseSelectionDirectiveIsDefined = false;
    }
}
