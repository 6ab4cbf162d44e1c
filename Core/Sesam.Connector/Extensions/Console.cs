using McMaster.Extensions.CommandLineUtils;

namespace Sesam.Connector.Extensions.Console;

public static class ConsoleExtensions
{
    /// <summary>
    /// Writes a failure message to the error stream of the console, in red where the console has colours.
    /// </summary>
    public static void WriteLineFailed(this IConsole console, string message)
    {
        var color = console.ForegroundColor;
        console.ForegroundColor = ConsoleColor.Red;
        console.Error.WriteLine(message);
        console.ForegroundColor = color;
    }
}
