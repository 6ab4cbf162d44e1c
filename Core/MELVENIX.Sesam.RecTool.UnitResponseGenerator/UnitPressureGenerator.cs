/*
 * Runs the unit pressure step. It validates the folders and builds a pressure execution context
 * around the WADAM file and the host. It then runs three commands in order: preparing the WADAM
 * dynamic pressure input, running WADAM in the execution folder, and moving the WAMIT F2T analysis
 * inputs to the output folder. Invalid input ends the call with no command run.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;


namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{

    /// <summary>
    /// Commands Generator for unit response
    /// </summary>
    [Export(typeof(IUnitPressureGenerator))]
    public class UnitPressureGenerator : CommandsGenerator, IUnitPressureGenerator
    {
        CommandBuilder commandBuilder;
        private ILogger? logger;

        [ImportingConstructor]
        public UnitPressureGenerator(CommandBuilder commandBuilder)
        {
            this.commandBuilder = commandBuilder;
            // Set here so that the null-forgiving uses of logger hold even when no logger is
            // imported.
            logger = NullLogger.Instance;
        }

        [Import(AllowDefault = true)]
        public ILogger? Logger
        {
            get => logger;
            set
            {
                logger = value ?? NullLogger.Instance;
            }
        }

        public async Task GenerateUnitPressure(string? wadamFilePath, string? inputFolder, string? executionFolder, string?
        outputFolder, Host host)
        {

            if (!IsValidInput(logger!,
                inputFolder!,
                executionFolder!,
                outputFolder!))
            {
                // When validation fails, the call returns without an error and without running any
                // command, so callers still see a completed task.
                return;
            }

            var ctx = new PressureExecutionContext(inputFolder!,
            executionFolder!,
            logger!,
            host, wadamFilePath!, false);

            var command = new CompositeExecutableCommand(
            new List<IExecutableCommand>{
                new PrepareWadamDynamicPressureInputCommand(ctx),
                commandBuilder.CreateWadamCommand(executionFolder!),
                new MoveWasimF2TAnalysisInputsToOutputCommand(ctx,    outputFolder)
                }.ToArray())
            { RunSequentially = true, ContinueOnError = false, FetchInput = true };

            // The task completes once the runner has finished the composite command.
            await ExecuteCommandRunner(command, logger!);
        }
    }

}
