/*
 * Collects header bytes in the order they are added and writes them all at the start of a stream.
 */
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class HeaderWriter : IHeaderWriter
{
    private readonly List<byte> _listOfHeaderData;

    public HeaderWriter()
    {
	_listOfHeaderData = new List<byte>();
    }

    public int HeaderLength => _listOfHeaderData.Count;

    public void AddDataToHeader(List<byte> listOfHeaderData)
    {
	_listOfHeaderData.AddRange(listOfHeaderData);
    }

    public void Write(Stream stream)
    {
		// Seeks to offset zero, so the stream must support seeking, and the header overwrites
		// whatever the stream begins with.
		stream.Seek(CoreDefinitions.Zero, SeekOrigin.Begin);
		stream.Write(_listOfHeaderData.ToArray(), CoreDefinitions.Zero, HeaderLength);
    }
}
