/*
 * Declares interfaces only, with no behavior: a buffer that takes addresses and byte lists and can
 * be flushed and closed, plus two groups of read-write long properties.
 */
namespace MELVENIX.Sesam.Sif.Decoder
{
    public interface ISinWriterBuffer
    {
        void AddAddress(long dgTableAddress, byte[] dataTypeAddress);
        /// <summary>
        /// This overload also takes a name and an index, and returns an address to the caller
        /// through previousAddress.
        /// </summary>
        void AddAddress(string name, SifApi.Core.ISifIndex iSifIndex, long dgTableAddress, byte[] dataTypeAddress, out byte[] previousAddress);
        void AddByteList(long address, byte[] byteList);
        void Flush(bool isNotLastFlush = true);
        void Close();
    }
}
namespace MELVENIX.Sesam.SifApi.Core
{
    public interface INorsamAccess
    {
        long HighestAddressInFileContainingValidData { get; set; }
        long MRC { get; set; }
    }

    public interface IResultsAccess
    {
        long IPFILE { get; set; }
        long PointerToPointerTableForThisSuperElement { get; set; }
    }
}
