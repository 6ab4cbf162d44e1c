/*
 * Always returns the file-backed UserDataTypes, never NoUserDataTypes, for the folder and flag.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public static class UserDataTypesFactory
{
	public static IUserDataTypes Create(string userFolder, bool processSelectedDataTypes)
	{
		return new UserDataTypes(userFolder, processSelectedDataTypes);
	}
}
