/*
 * Declares an abstraction that returns a user container URI and resource file URIs.
 */
namespace MELVENIX.Belvara.Wind.StructureCompute;

public interface IUserDataStorage
{
    string GetUserContainerUri();
    string GetResourceFileUri(string relativeFilePath);
}
