/*
 * Builds the analysis network nodes for one buckling run by collecting the directives set before
 * the run into a BucklingCheckInput and returning three nodes that share that input. The builder
 * keeps state between runs: a directive reaches the workflow data only while its flag is set. All
 * the flags are reset once a run's input has been built. The Regular check option is rejected with
 * log messages and produces no nodes.
 */
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders
{
    /// <summary>
    /// Node RunTypeBuilder for handling building nodes for workflow controlled by a run of type Buckling, in the context of Sestra.
    /// </summary>
    public class BucklingRunBuilder : RunTypeBuilderBase
    {
        /// <summary>
        /// These constructor arguments are stored unchanged and passed into every
        /// BucklingCheckInput this builder creates; workingDirectory goes only to the two result
        /// output nodes.
        /// </summary>
        private readonly EntSGCMn[] capacityModels;
        private readonly IUlsFemModel femModel;
        private readonly EngineeringTolerances engineeringTolerances;
        private readonly string workingDirectory;
        public BucklingRunBuilder(EntSGCMn[] capacityModels, IUlsFemModel femModel, EngineeringTolerances engineeringTolerances, string workingDirectory)
        {
            this.capacityModels = capacityModels;
            this.femModel = femModel;
            this.engineeringTolerances = engineeringTolerances;
            this.workingDirectory = workingDirectory;
        }

        public BucklingCheck BucklingCheck { get; set; }
        public Run RunCommand { get; set; }

        public TimeHistoryBucklingTimeDirective TimeHistoryDirective { get; set; }
        public BucklingLoadFactorsDirective LoadFactors { get; set; }

        public EffectiveWidthMethodDirective EffectiveWidthMethodDirective { get; set; }

        /// <summary>
        /// The IsAssigned and IsDefined flags, not the directive values, decide whether a directive
        /// is copied into the workflow data, so a directive set without its flag is ignored.
        /// </summary>
        public bool EffectiveWidthMethodDirectiveIsAssigned { get; set; }

        public BucklingSupportTypeDirective BucklingSupportTypeDirective { get; set; }

        public bool BucklingSupportTypeDirectiveIsDefined { get; set; }

        /// <summary>
        /// This is an iterator, so nothing in its body runs until the result is enumerated;
        /// logging, clearing and the run count increment happen on the first enumeration, not when
        /// the method is called.
        /// </summary>
        protected override IEnumerable<IAnalysisNetworkNode> BuildCore()
        {
            // For the Regular option the method yields nothing, does not increment the run count
            // and leaves every directive flag as it was.
            if(BucklingCheck.Option == BucklingCheckOptions.Regular)
            {
                Logger.WriteLine("BUCKLING-CHECK REGULAR for option PLATE is not supported.");
                Logger.WriteLine($"The following JNL command will be ignored: {RunCommand}");
                yield break;
            }
            var jnlWorkflowData = new UlsJnlWorkflowData();
            if(EffectiveWidthMethodDirectiveIsAssigned)
            {
                jnlWorkflowData.EffectiveWidthMethod = EffectiveWidthMethodDirective;
            }

            if(SharedState.MaterialFactorDirectiveIsAssigned)
            {
                jnlWorkflowData.MaterialFactor = SharedState.MaterialFactorDirective;
            }

            if(BucklingSupportTypeDirectiveIsDefined)
            {
                jnlWorkflowData.BucklingSupportType = BucklingSupportTypeDirective;
            }

            // The directive's load case list is requested only when the check has a selection and
            // that selection is Current; in every other case the argument passed is false.
            var bucklingCheckInput = new BucklingCheckInput(BucklingCheck, capacityModels, femModel, engineeringTolerances, jnlWorkflowData, true)
            {
                TimeHistoryDirective = TimeHistoryDirective,
                LoadFactors = LoadFactors,
                ResultOutputConfiguration = SharedState.OutputConfiguration.GetValueOrDefault(),
                LoadCasesExternal = GetLoadCasesFromDirective(BucklingCheck.HasSelCon && BucklingCheck.LoadCaseSelection == RunLoadCaseSelection.Current)
            };

            // Clearing comes after the input has captured the current directive values, so the
            // next run starts without this run's effective width and support type unless they are
            // set again.
            ClearSharedDirectives();
            ClearBucklingDirectives();
            IncrementRunCount();

            // The three nodes come in a fixed order: result output, aggregation with its flag set
            // to false, then the check itself, all sharing the same input object.
            yield return BuildBucklingResultOutput(bucklingCheckInput);
            yield return BuildBucklingAggregateResultOutput(bucklingCheckInput);
            yield return BuildBucklingCheck(bucklingCheckInput);

        }

        private void ClearBucklingDirectives()
        {
            EffectiveWidthMethodDirectiveIsAssigned = false;
            BucklingSupportTypeDirectiveIsDefined = false;
        }

        private IAnalysisNetworkNode BuildBucklingResultOutput(BucklingCheckInput ulsCheck)
        {
            return new BucklingCodeCheckResultOutputNode(ulsCheck, workingDirectory);
        }
        private IAnalysisNetworkNode BuildBucklingAggregateResultOutput(BucklingCheckInput ulsCheck)
        {
            return new BucklingResultAggregationNode(ulsCheck, workingDirectory, false);
        }        

        private IAnalysisNetworkNode BuildBucklingCheck(BucklingCheckInput ulsCheck)
        {
            return new BucklingCheckNode(ulsCheck);
        }
    }
}
