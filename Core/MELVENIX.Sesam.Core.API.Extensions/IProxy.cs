/*
 * Lets an object be created first and attached to its target later.
 */
namespace MELVENIX.Sesam.Core.API.Extensions;

public interface IProxy<in T>
{
    void Bind(T innerObject);
}
