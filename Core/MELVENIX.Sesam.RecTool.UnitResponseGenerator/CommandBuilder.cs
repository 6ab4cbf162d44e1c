/*
 * Produces the single executable commands of a unit-response run, each bound to a working folder.
 * These are WADAM, Sestra, the prefix removal and restore steps placed around WADAM, and the
 * Sestra template and input-file step. The class is exported through MEF, which may supply a
 * logger; only the Sestra command receives it.
 */
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution.WadamHelperCommands;
using MELVENIX.Sesam.Commons.HydroCommands.Wadam;
using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel.Composition;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    [Export(typeof(CommandBuilder))]
    /// <summary> Builder for command-line commands </summary>
    public class CommandBuilder
    {
        private ILogger logger;

        /// <summary>
        /// AllowDefault lets composition succeed without a logger, and a null import is replaced by
        /// the no-op NullLogger.
        /// </summary>
        [Import(AllowDefault = true)]
        private ILogger Logger
        {
            set
            {
                logger = value ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
            }
        }
        public IExecutableCommand CreateWadamCommand(string executionFolder)
        {
            var command = new WadamCommand()
            {
                WorkingDirectory = executionFolder
            };
            return command;
        }

        public IExecutableCommand CreateModelsForWadamCommand(string executionFolder, string prefix)
            => new RemovePrefixBeforeWadamCommand(executionFolder, prefix);

        /// <summary>
        /// The Lazy defers computing the file list until its Value is read, not when the command is
        /// built here.
        /// </summary>
        public IExecutableCommand CreateRestoreModelsAfterWadamCommand(string executionFolder, string prefix, Lazy<string[]> files)
            => new RestorePrefixAfterWadamCommand(executionFolder, prefix, files);

        public IExecutableCommand CreateSestraCommand(string executionFolder)
        {
            var command = new SestraCommand(logger)
            {
                WorkingDirectory = executionFolder,
                TemplateInputFile = "sestra.inp",
                Arguments = "/dsf"
            };
            return command;
        }

        /// <summary>
        /// The template is taken from the input folder, while the context decides where the
        /// generated input goes.
        /// </summary>
        public IExecutableCommand CreateTemplateCommand(UnitResponseExecutionContext context, string inputFolder)
            => new CreateTemplateAndInputFileCommand(context, System.IO.Path.Combine(inputFolder, "sestra_template.inp"));
    }
}
