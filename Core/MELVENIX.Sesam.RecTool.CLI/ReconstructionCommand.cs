/*
 * Defines the hidden "reconstruct" parent command, exported both unnamed and by name, whose only
 * subcommand is the imported displacement command.
 */
using System;
using System.ComponentModel.Composition;
using McMaster.Extensions.CommandLineUtils;
using Sesam.Connector.Commands;
using Sesam.Connector.Interfaces;

namespace MELVENIX.Sesam.RecTool.CLI;

[Export(typeof(ICommand))]
[Export("ReconstructionCommand", typeof(ICommand))]
[PartCreationPolicy(CreationPolicy.NonShared)]
public class ReconstructionCommand : CommandBase
{
    [ImportingConstructor]
    public ReconstructionCommand([Import("DisplacementReconstructionCommand")] ICommand displacementReconstructionCommand)
    {
        Name = "reconstruct";
        Description = "Parent command for reconstruction.";
        ShowInHelpText = false;

        // Subcommands must be CommandLineApplication instances, so an import of any other ICommand
        // type throws ApplicationException here.
        AddSubcommand((displacementReconstructionCommand as CommandLineApplication) ?? throw new ApplicationException());
    }
}
