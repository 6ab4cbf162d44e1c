using McMaster.Extensions.CommandLineUtils;
using Sesam.Connector.Interfaces;

namespace Sesam.Connector.Commands;

/// <summary>
/// Base of the verbs: a command-line application that the host composes as an <see cref="ICommand"/>.
/// </summary>
public abstract class CommandBase : CommandLineApplication, ICommand
{
    /// <summary>
    /// An option of type <typeparamref name="T"/> that needs no further configuration, the form the verbs call.
    /// </summary>
    public CommandOption<T> Option<T>(string template, string description, CommandOptionType optionType) =>
        Option<T>(template, description, optionType, _ => { }, inherited: false);
}
