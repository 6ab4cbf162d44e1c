/*
 * Null-object user data types: reports no selection and matches no name.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class NoUserDataTypes : IUserDataTypes
{
	public bool HasUserSpecifiedDataTypes => false;

	public bool IsUserSpecifiedDataType(string name)
	{
		return false;
	}
}
