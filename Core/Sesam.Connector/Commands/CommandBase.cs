using McMaster.Extensions.CommandLineUtils;
using Sesam.Connector.Interfaces;

namespace Sesam.Connector.Commands;

/// <summary>
/// Base of the verbs: a command-line application that the host composes as an <see cref="ICommand"/>.
/// </summary>
public abstract class CommandBase : CommandLineApplication, ICommand
{
}
