/*
 * Exposes two settable longs: the highest address holding valid data, and MRC.
 */
namespace MELVENIX.Sesam.SifApi.Core;

public interface INorsamAccess
{
	long HighestAddressInFileContainingValidData { get; set; }

	long MRC { get; set; }
}
