/*
 * A pointer table built from a stream and a results header, given NSPI and an old-format flag,
 * with counters.
 */
using System.IO;

namespace MELVENIX.Sesam.SifApi.Core;

public interface IPointerTable
{
    void Create(ref Stream sinFileStream, IResultsHeader result, int nspi, bool oldPtab);
    void IncrementCounts();
    long NGFILE { get; }
    long PointerToArrayOfPointers { get; set; }
    long IPTAB { get; set; }
}
