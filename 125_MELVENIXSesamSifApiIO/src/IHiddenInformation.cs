/*
 * Declares a contract that exposes a single read-only string through a property.
 */
namespace MELVENIX.Sesam.SifApi.IO;

public interface IHiddenInformation
{
    string GetMessage { get; }
}
