using Sesam.Connector.Interfaces;

namespace MELVENIX.Sesam.Core.API.Extensions;

/// <summary>
/// A proxy to override the GetObject method.
/// The object container is initialized early by the application. It is most convenient to set a proxy in that place and then bind it to the object container later.
/// This allows binding the object container to the application early even if the arguments are resolved and container created later.
/// </summary>
public class ObjectContainerProxy : IObjectContainer, IProxy<IObjectContainer>
{
    private IObjectContainer? innerContainer;

    public T? GetObject<T>(string? name = null)
    {
        // Before Bind is called, lookups return default instead of throwing, so early callers
        // simply find nothing.
        if(innerContainer == null)
            return default;
        return innerContainer.GetObject<T>(name);
    }

    public IEnumerable<T> GetObjects<T>(string? name = null)
    {
        // When unbound, this returns an empty sequence, never null.
        if(innerContainer == null)
            return Enumerable.Empty<T>();
        return innerContainer.GetObjects<T>(name);
    }


    public void Bind(IObjectContainer innerObject)
    {
        // A second Bind replaces the target, and later lookups use the new container.
        this.innerContainer = innerObject;
    }
}
