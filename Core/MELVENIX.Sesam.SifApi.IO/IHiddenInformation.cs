/*
 * Declares a contract that exposes one read-only message string.
 */
namespace MELVENIX.Sesam.SifApi.IO;

public interface IHiddenInformation
{
    string GetMessage { get; }
}
