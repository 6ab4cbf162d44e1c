/*
 * Anything that carries a read-only string name.
 */
namespace MELVENIX.Sesam.SifApi.Core;

public interface ISesamCoreName
{
    string Name { get; }
}
