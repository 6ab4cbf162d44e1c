/*
 * Builds, for each selected run option, a chain of steps that prepares pressure-load input,
 * applies a template, sets model files aside for Wadam, runs Wadam, restores the models, runs
 * Sestra and moves results to the analysis output folder. Each option index from 0 to 6 is mapped
 * to its flag by GetRunOption and gets its own context from the analysis. Each chain runs its
 * steps in order and stops at the first failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    [Export(typeof(IPressureLoadsCommandBuilder))]
    public class PressureLoadsCommandBuilder : IPressureLoadsCommandBuilder
    {
        CommandBuilder commandBuilder;

        /// <summary>
        /// Create pressure loads commands
        /// </summary>
        /// <param name="commandBuilder"></param>
        [ImportingConstructor]
        public PressureLoadsCommandBuilder(CommandBuilder commandBuilder)
        {
            this.commandBuilder = commandBuilder;
        }

        /// <summary>
        /// Get pressure load executable commands
        /// </summary>
        /// <param name="analysis"></param>
        /// <param name="sharedContext"></param>
        /// <returns></returns>
        public List<IExecutableCommand> GetPressureLoadExecutableCommands(IUnitResponseAnalysis analysis, SharedContext sharedContext, RunOptions runOptions = RunOptions.All)
        {
            // Builds one sequential chain per run option from 0 to 6 that is included in
            // runOptions.
            List<IExecutableCommand> commands = new List<IExecutableCommand>();
            // The seven indices match the seven named cases of GetRunOption.
            for(int i = 0;  i < 7; i++)
            {
                // An option counts as selected only when all its flag bits are set in runOptions.
                if((IUnitResponseAnalysis.GetRunOption(i) & runOptions) == IUnitResponseAnalysis.GetRunOption(i))
                {
                    // A new context per index gives each chain its own execution folder and
                    // prefix.
                    var ctx = analysis.CreatePressureLoadsContext(i);
                    // Kept in a variable because the restore step below needs this command's
                    // result.
                    var modelsForWadamCommand = commandBuilder.CreateModelsForWadamCommand(ctx.ExecutionFolder,  ctx.Prefix);
                    // The restore step gets the file names through a Lazy, so they are read only
                    // when it uses them, after the models-for-Wadam step has run earlier in the
                    // same sequence.
                    commands.Add(new CompositeExecutableCommand(new IExecutableCommand[]{
                    new PrepPressureLoadsCommand(ctx),
                    commandBuilder.CreateTemplateCommand(ctx, analysis.InputFolder),
                    modelsForWadamCommand,
                    commandBuilder.CreateWadamCommand(ctx.ExecutionFolder),
                    commandBuilder.CreateRestoreModelsAfterWadamCommand(ctx.ExecutionFolder,  ctx.Prefix, new Lazy<string[]>(() => (string[])modelsForWadamCommand.GetTaskResult(null))),
                    commandBuilder.CreateSestraCommand(ctx.ExecutionFolder),
                    new MoveResultCommand(ctx, analysis.OutputFolder),})
                { ContinueOnError = false, FetchInput = true, RunSequentially = true });
                }
            }
            // Empty when runOptions selects none of the seven options.
            return commands;
        }
    }
}
