namespace Sesam.Connector.Interfaces;

/// <summary>
/// Gives commands their <see cref="ICommandHost"/>, logging to <paramref name="outputPath"/> (the current directory when null).
/// </summary>
public interface ICommandHostProvider : IDisposable
{
    ICommandHost GetCommandHost(string outputPath = null, bool logToConsoleOption = false);
}
