namespace Sesam.Connector.Interfaces;

/// <summary>
/// Handed to the application's compositions before the verbs run, so that a server can add its own singletons.
/// </summary>
public interface IContainerComposer
{
    void ComposeExportedValue<T>(T exportedValue, string? contractName = null);
}
