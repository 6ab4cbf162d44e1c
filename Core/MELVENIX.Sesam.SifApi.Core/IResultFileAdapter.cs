/*
 * Exposes a data group reader and a call that fetches its head addresses.
 */
namespace MELVENIX.Sesam.SifApi.Core;
public interface IResultFileAdapter
{
    IDataGroupReader DataGroupHeadAddresses { get; }
    void GetDataGroupSetOfHeadAddresses();
}
