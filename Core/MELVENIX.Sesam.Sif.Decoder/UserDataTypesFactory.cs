namespace MELVENIX.Sesam.Sif.Decoder;

using MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Factory for the user data type filters.
/// </summary>
public static class UserDataTypesFactory
{
    /// <summary>
    /// Creates a user data type filter.
    /// </summary>
    /// <param name="userFolder">User folder.</param>
    /// <param name="processSelectedDataTypes">True if selected data types should be read,
    /// false if all data types should be read.</param>
    /// <returns>An <see cref="IUserDataTypes"/> filter.</returns>
    public static IUserDataTypes Create(string userFolder, bool processSelectedDataTypes)
    {
        // Always returns a UserDataTypes; NoUserDataTypes is never produced here.
        return new UserDataTypes(userFolder, processSelectedDataTypes);
    }
}
