/*
 * Builds the nodal-load command chain. The analysis creates a nodal-loads context from external
 * node numbers, a SIMA force file, a Bladed position file and cross-section types. The context is
 * published on the shared context, and the preparation, template, Sestra and result-move commands
 * then run in order, with ContinueOnError off.
 */
using System.ComponentModel.Composition;

using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    [Export(typeof(INodalLoadsCommandBuilder))]
    public class NodalLoadsCommandBuilder : INodalLoadsCommandBuilder
    {
        CommandBuilder commandBuilder;
        private ILogger? logger;

        /// <summary>
        /// Prepare commands for generating Nodal loads.
        /// </summary>
        /// <param name="commandBuilder"></param>
        [ImportingConstructor]
        public NodalLoadsCommandBuilder(CommandBuilder commandBuilder)
        {
            this.commandBuilder = commandBuilder;
        }

        [Import(AllowDefault = true)]
        private ILogger? Logger
        {
            get => logger;
            set
            {
                // A null value from the container is replaced by NullLogger, so a logger that has
                // been set is never null.
                logger = value ?? NullLogger.Instance;
            }
        }

        public IExecutableCommand GetNodalLoadsExecutableCommand(IUnitResponseAnalysis analysis, int[] externalNodeNumbers, string simaForcePath, string bladedPosPath, int[] crossSectionTypes, SharedContext sharedContext)
        {

            var (ctx, transform) = analysis.CreateNodalLoadsContext(externalNodeNumbers, simaForcePath, bladedPosPath, crossSectionTypes);
            // Must be set before PrepNodalLoadsCommand runs, because that command receives only
            // the shared context.
            sharedContext.NodalLoadContext = ctx;
            var nodalCmd = new CompositeExecutableCommand(new IExecutableCommand[]{
                new PrepNodalLoadsCommand(sharedContext),
                commandBuilder.CreateTemplateCommand(ctx, analysis.InputFolder),
                commandBuilder.CreateSestraCommand(ctx.ExecutionFolder),
                new MoveResultCommand(ctx, analysis.OutputFolder),})
            { ContinueOnError = false, FetchInput = true, RunSequentially = true };

            return nodalCmd;
        }
    }
}
