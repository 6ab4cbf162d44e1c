namespace Sesam.Connector.Interfaces;

/// <summary>
/// A verb of the command-line host. Implementations are <see cref="McMaster.Extensions.CommandLineUtils.CommandLineApplication"/>s
/// exported with MEF: unnamed exports are the top-level verbs, named ones are subcommands that their parent imports.
/// </summary>
public interface ICommand
{
}
