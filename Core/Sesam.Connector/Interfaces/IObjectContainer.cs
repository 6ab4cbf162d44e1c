namespace Sesam.Connector.Interfaces;

/// <summary>
/// The composition container of the host, as the commands and the services see it.
/// </summary>
public interface IObjectContainer
{
    T? GetObject<T>(string? name = null);

    IEnumerable<T> GetObjects<T>(string? name = null);
}
