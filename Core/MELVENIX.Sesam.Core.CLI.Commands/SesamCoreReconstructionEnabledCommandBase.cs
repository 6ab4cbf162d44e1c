/*
 * Adds reconstruction switches to the core command base. The --reconstruct switch, read through
 * ReconstructionWorkflow, selects the response reconstruction workflow. The hidden
 * --interpret-sin-as-bin switch makes ReinterpretUnitResponseDatabaseFiles rewrite an input's unit
 * response and static response paths to the .bin extension.
 */
using MELVENIX.Sesam.Core.Jnl.Parser;
using MELVENIX.Sesam.Core.Workflow.Network;
using McMaster.Extensions.CommandLineUtils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sesam.Connector.Commands;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.RecTool.RecTool1;
using Sesam.Connector.Interfaces.exceptions;
using UnrecognizedCommandParsingException = McMaster.Extensions.CommandLineUtils.UnrecognizedCommandParsingException;

namespace MELVENIX.Sesam.Core.CLI.Commands;

/// <summary>
/// Provides a command base for SESAM Core executions - providing a user API for the Core features.
/// </summary>
/// <see cref="Sesam.Connector.CLI.Program"/>
public abstract class SesamCoreReconstructionEnabledCommandBase : SesamCoreCommandBase
{
    /// <summary>
    /// Both options are NoValue switches, so HasValue is true exactly when the switch appears on
    /// the command line.
    /// </summary>
    private readonly CommandOption reconstruct;
    private readonly CommandOption interpretSINasBIN;


    /// <summary>
    /// Instantiate a SesamCoreReconstructionEnabledCommandBase
    /// </summary>
    /// <param name="console">McMaster.Extensions.CommandLineUtils.IConsole</param>
    public SesamCoreReconstructionEnabledCommandBase(IConsole console ) : base(console)
    {
        reconstruct = Option("-rec|--reconstruct", "Run a response reconstruction workflow", CommandOptionType.NoValue);
        interpretSINasBIN = Option("-sinbin|--interpret-sin-as-bin", "Interpret .sin filenames given on the input file as having .bin file extension instead. This requires .bin optimised binary files to exist. Only relevant if --reconstruct is specified.", CommandOptionType.NoValue);
        // The switch still works when given but is left out of the help text.
        interpretSINasBIN.ShowInHelpText = false;
    }

    /// <summary>
    /// Re-interprets the unit response database files by changing their extension from .sin to .bin.
    /// </summary>
    protected void ReinterpretUnitResponseDatabaseFiles(ReconstructionAnalysisInput analysisSpecification)
    {
        // Without the switch, the input is left untouched.
        if (interpretSINasBIN.HasValue())
        {
            // Path.ChangeExtension replaces whatever extension is present, so "units/diff.sin"
            // becomes "units/diff.bin" and an extensionless "diff" becomes "diff.bin". Null or
            // empty paths come back unchanged, so unset inputs stay unset. The Sima paths and
            // UnitResponseFolderPath are not rewritten.
            analysisSpecification.DiffractionUnitResponsesPath = Path.ChangeExtension(analysisSpecification.DiffractionUnitResponsesPath, ".bin");
            analysisSpecification.NodalUnitResponsesPath = Path.ChangeExtension(analysisSpecification.NodalUnitResponsesPath, ".bin");
            analysisSpecification.StaticResponsePath = Path.ChangeExtension(analysisSpecification.StaticResponsePath, ".bin");
            analysisSpecification.RadiationTxUnitResponsesPath = Path.ChangeExtension(analysisSpecification.RadiationTxUnitResponsesPath, ".bin");
            analysisSpecification.RadiationTyUnitResponsesPath = Path.ChangeExtension(analysisSpecification.RadiationTyUnitResponsesPath, ".bin");
            analysisSpecification.RadiationTzUnitResponsesPath = Path.ChangeExtension(analysisSpecification.RadiationTzUnitResponsesPath, ".bin");
            analysisSpecification.RadiationRxUnitResponsesPath = Path.ChangeExtension(analysisSpecification.RadiationRxUnitResponsesPath, ".bin");
            analysisSpecification.RadiationRyUnitResponsesPath = Path.ChangeExtension(analysisSpecification.RadiationRyUnitResponsesPath, ".bin");
            analysisSpecification.RadiationRzUnitResponsesPath = Path.ChangeExtension(analysisSpecification.RadiationRzUnitResponsesPath, ".bin");
        }
    }

    /// <summary>
    /// Whether this is a reconstructionWorkflow
    /// </summary>
    protected bool ReconstructionWorkflow => reconstruct.HasValue();
}
