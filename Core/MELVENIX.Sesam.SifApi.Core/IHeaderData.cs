/*
 * Header content as a byte list, with its written size and address.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public interface IHeaderData
{
    List<byte> GetHeaderData();
    int SizeOfWrittenData { get; }
    long Address { get; }
}
