/*
 * Builds the nodes of one RUN YIELD command from the directives set on the builder and in the
 * base's SharedState. BuildCore copies the defined or assigned directives into the workflow data.
 * It bundles them with the yield check, the time history and the yield model into one
 * YieldCheckInput, which all three returned nodes share.
 */
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders
{
    using YieldCheck = MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run.YieldCheck;

    /// <summary>
    /// Node RunTypeBuilder for the workflow of a RUN YIELD command: the yield check, its result
    /// collection and its result files.
    /// </summary>
    public class YieldRunBuilder : RunTypeBuilderBase
    {
        private readonly SifYieldModelJson yieldModel;
        private readonly string workingDirectory;
        private readonly ResultOutputConfiguration outputConfiguration;

        public YieldRunBuilder(SifYieldModelJson yieldModel, string workingDirectory, ResultOutputConfiguration outputConfiguration)
        {
            this.yieldModel = yieldModel;
            this.workingDirectory = workingDirectory;
            this.outputConfiguration = outputConfiguration;
        }

        public YieldCheck YieldCheck { get; set; } = null!;

        public TimeHistoryYieldTimeDirective TimeHistoryDirective { get; set; } = null!;

        public YieldElementResultPointsDirective? YieldElementResultPointsDirective { get; set; }

        public bool YieldElementResultPointsDirectiveIsDefined { get; set; }

        public List<YieldStressFactorDirective> YieldStressFactorDirectives { get; } = [];

        public bool YieldStressFactorDirectiveIsDefined { get; set; }

        /// <summary>
        /// BuildCore is an iterator, so none of its steps, including the clearing and the run
        /// count, run until the caller enumerates the nodes.
        /// </summary>
        protected override IEnumerable<IAnalysisNetworkNode> BuildCore()
        {
            var jnlWorkflowData = new YieldJnlWorkflowData();
            // The IsDefined flags, not null checks, decide whether a directive reaches the
            // workflow data.
            if (YieldElementResultPointsDirectiveIsDefined)
            {
                jnlWorkflowData.YieldElementResultPointsDirective = YieldElementResultPointsDirective;
            }

            if (YieldStressFactorDirectiveIsDefined)
            {
                jnlWorkflowData.YieldStressFactors = YieldStressFactorDirectives;
            }

            if (SharedState.MaterialFactorDirectiveIsAssigned)
            {
                jnlWorkflowData.MaterialFactor = SharedState.MaterialFactorDirective;
            }

            // The shared state's output configuration wins over the constructor's. The flag given
            // to GetLoadCasesFromDirective is true only when the check has a SELCON and its load
            // case selection is Current.
            var yieldCheckInput = new YieldCheckInput(YieldCheck, jnlWorkflowData, yieldModel)
            {
                TimeHistoryDirective = TimeHistoryDirective,
                ResultOutputConfiguration = SharedState.OutputConfiguration ?? outputConfiguration,
                LoadCasesExternal = GetLoadCasesFromDirective(YieldCheck.HasSelCon && YieldCheck.LoadCaseSelection == RunLoadCaseSelection.Current)!
            };

            // Clearing comes after the input is built, so this run keeps its directives and the
            // next RUN starts without them. Of the builder's own flags, only the result points
            // flag is reset.
            ClearSharedDirectives();
            YieldElementResultPointsDirectiveIsDefined = false;
            IncrementRunCount();

            yield return new YieldResultWriter(yieldCheckInput, workingDirectory, yieldCheckInput.ResultOutputConfiguration);
            yield return new YieldCheckResultOutputNode(yieldCheckInput, workingDirectory);
            yield return new YieldCheckNode(yieldCheckInput, workingDirectory);
        }
    }
}
