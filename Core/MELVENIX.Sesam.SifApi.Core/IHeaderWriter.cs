/*
 * Collects header byte lists, reports the header length, and writes the header to a stream.
 */
using System.Collections.Generic;
using System.IO;

namespace MELVENIX.Sesam.SifApi.Core;
public interface IHeaderWriter
{
    int HeaderLength { get; }
    void AddDataToHeader(List<byte> listOfHeaderData);
    void Write(Stream stream);
}
