/*
 * Builds the "precompute" parent command. MEF composes it from four named subcommand exports, and
 * it attaches each one so they run as "precompute <name>".
 */
using McMaster.Extensions.CommandLineUtils;
using Sesam.Connector.Commands;
using Sesam.Connector.Interfaces;
using System.ComponentModel.Composition;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.CLI
{
    /// <summary>
    /// It is exported both without and with a contract name, so it appears among all ICommand
    /// exports and can also be imported by name.
    /// </summary>
    [Export(typeof(ICommand))]
    [Export("PrecomputationCommand", typeof(ICommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PrecomputationCommand : CommandBase
    {
        [ImportingConstructor]
        public PrecomputationCommand(
            [Import("UnitResponseCommand")] ICommand unitResponseCommand,
            [Import("UnitResponseJsonCommand")] ICommand unitResponseJsonCommand,
            [Import("UnitPressureCommand")] ICommand unitPressureCommand,
            [Import("ConvertCommand")] ICommand convertCommand)
        {
            Name = "precompute";
            Description = "Computes unit responses using Wadam and Sestra.";
            ShowInHelpText = true;

            // Each imported ICommand must also be a CommandLineApplication. If one is not, the
            // constructor throws ApplicationException and this command cannot be composed.
            AddSubcommand(unitResponseCommand as CommandLineApplication ?? throw new ApplicationException());
            AddSubcommand(unitResponseJsonCommand as CommandLineApplication ?? throw new ApplicationException());
            AddSubcommand(unitPressureCommand as CommandLineApplication ?? throw new ApplicationException());
            AddSubcommand(convertCommand as CommandLineApplication ?? throw new ApplicationException());
        }
    }
}
