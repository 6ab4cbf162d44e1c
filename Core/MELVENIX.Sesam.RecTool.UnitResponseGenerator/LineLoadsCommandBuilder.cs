/*
 * Builds the line-load command chain for a unit response analysis. The analysis creates a
 * line-loads context, which is published on the shared context. Element preparation, the template,
 * Sestra and the result move then run in sequence with ContinueOnError off.
 */
using System.ComponentModel.Composition;

using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    [Export(typeof(ILineLoadsCommandBuilder))]
    public class LineLoadsCommandBuilder : ILineLoadsCommandBuilder
    {

        CommandBuilder commandBuilder;

        /// <summary>
        /// Prepare commands for generating LineLoads.
        /// </summary>
        /// <param name="commandBuilder"></param>
        [ImportingConstructor]
        public LineLoadsCommandBuilder(CommandBuilder commandBuilder)
        {
            this.commandBuilder = commandBuilder;
        }

        public IExecutableCommand GetLineLoadsExecutableCommand(IUnitResponseAnalysis analysis, int[] crossSectionTypes, SharedContext sharedContext)
        {
            var ctx = analysis.CreateLineLoadsContext(crossSectionTypes);
            // Stored before the commands are built so that PrepLineLoadsCommand, which is given
            // the shared context, can find it.
            sharedContext.LineLoadsContext = ctx;
            var lineLoadsCmd = new CompositeExecutableCommand(new IExecutableCommand[]{
                new PrepLineLoadsCommand(sharedContext,
                new ElementsReader(new ElementsReaderContext(
                    ctx.CrossSectionTypes, ctx.FemFilePath))),
                commandBuilder.CreateTemplateCommand(ctx, analysis.InputFolder),
                commandBuilder.CreateSestraCommand(ctx.ExecutionFolder),
                new MoveResultCommand(ctx, analysis.OutputFolder),})
            { ContinueOnError = false, FetchInput = true, RunSequentially = true };

            return lineLoadsCmd;
        }
    }
}
