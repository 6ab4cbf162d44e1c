/*
 * Groups the accumulation subcommands under one "accumulation" command. Each constructor parameter
 * is resolved by MEF through the contract name that the matching command exports, such as
 * "AccumulateFloatingFlsResultsCommand". Every import must be a CommandLineApplication, or
 * construction fails.
 */
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Sesam.Connector.Commands;
using Sesam.Connector.Interfaces;
using System.ComponentModel.Composition;

namespace MELVENIX.Sesam.Results.AccumulationCommands.AccumulationInput
{
    [global::System.ComponentModel.Composition.Export(typeof(ICommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AccumulationRootCommand : CommandBase
    {
        [ImportingConstructor]
        public AccumulationRootCommand(
                [Import("AccumulateFloatingFlsResultsCommand")] ICommand accumulateCommand,
                [Import("GenerateInputCommand")] ICommand generateInputCommand,
                [Import("GenerateInputExampleCommand")] ICommand generateInputExampleCommand,
                [Import("GenerateInputSchemaCommand")] ICommand generateInputSchemaCommand,
                [Import("GenerateLoadCasesTemplateCommand")] ICommand generateLoadCasesTemplateCommand,
                [Import("GenerateLoadCasesExampleCommand")] ICommand generateLoadCasesExampleCommand
            )
        {
            Name = "accumulation";
            Description = "FOWT FLS results accumulation and accumulation input JSON file generation.";
            ShowInHelpText = true;

            AddProtectedSubCommand(accumulateCommand);
            AddProtectedSubCommand(generateInputCommand);
            AddProtectedSubCommand(generateInputExampleCommand);
            AddProtectedSubCommand(generateInputSchemaCommand);
            AddProtectedSubCommand(generateLoadCasesTemplateCommand);
            AddProtectedSubCommand(generateLoadCasesExampleCommand);
        }

        /// <summary>
        /// Subcommands arrive typed as ICommand, so they are cast before registration. An import of
        /// any other type throws ApplicationException while the root command is being composed.
        /// </summary>
        private void AddProtectedSubCommand(ICommand command)
        {
            AddSubcommand(command as CommandLineApplication ?? throw new ApplicationException());
        }
    }
}
