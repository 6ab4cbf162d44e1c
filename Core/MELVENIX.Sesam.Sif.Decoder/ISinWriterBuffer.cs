/*
 * Declares a buffer for addresses and byte lists at file addresses, with flush and close; one
 * AddAddress overload also returns a previous address.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public interface ISinWriterBuffer
{
	void AddAddress(long dgTableAddress, byte[] dataTypeAddress);

	void AddAddress(string name,
		ISifIndex iSifIndex, long dgTableAddress, byte[] dataTypeAddress,
		out byte[] previousAddress);

	void AddByteList(long address, byte[] byteList);

	void Flush(bool isNotLastFlush = true);

	void Close();
}
