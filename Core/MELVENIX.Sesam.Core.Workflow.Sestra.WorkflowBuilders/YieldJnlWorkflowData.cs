/*
 * Collects the directives that apply to one yield run; the material factor setter also records
 * that an assignment happened, separately from the value it stores.
 */
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders
{
    /// <summary>
    /// The directives that apply to one RUN YIELD command (see UlsJnlWorkflowData for the buckling run).
    /// </summary>
    public class YieldJnlWorkflowData
    {
        private MaterialFactorDirective? materialFactor;

        public YieldElementResultPointsDirective? YieldElementResultPointsDirective { get; set; }

        public IEnumerable<YieldStressFactorDirective> YieldStressFactors { get; set; } = [];

        public MaterialFactorDirective? MaterialFactor
        {
            get => materialFactor;
            set
            {
                materialFactor = value;
                // Set to true on every assignment, null included, and never reset, so a null
                // MaterialFactor with this flag true means it was assigned explicitly.
                MaterialFactorDirectiveIsAssigned = true;
            }
        }

        public bool MaterialFactorDirectiveIsAssigned { get; private set; }
    }
}
