namespace Sesam.Connector.Interfaces;

/// <summary>
/// The host of one command execution: tells the program that runs it and turns failures into exit codes.
/// </summary>
public interface ICommandHost : IDisposable
{
    string Program { get; }

    string Version { get; }

    DateTime ReleaseDate { get; }

    void HandleException(Exception e);
}
