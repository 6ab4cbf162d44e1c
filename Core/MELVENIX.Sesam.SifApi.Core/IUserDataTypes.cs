/*
 * Tells whether any user-specified data types exist and whether a given name is one of them.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    public interface IUserDataTypes
    {
        bool HasUserSpecifiedDataTypes { get; }

        bool IsUserSpecifiedDataType(string name);
    }
}
