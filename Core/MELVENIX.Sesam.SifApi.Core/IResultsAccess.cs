/*
 * Exposes two settable longs: IPFILE, and a pointer to this superelement's pointer table.
 */
namespace MELVENIX.Sesam.SifApi.Core;

public interface IResultsAccess
{
	long IPFILE { get; set; }

	long PointerToPointerTableForThisSuperElement { get; set; }
}
