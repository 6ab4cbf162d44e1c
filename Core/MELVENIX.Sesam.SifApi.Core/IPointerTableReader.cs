/*
 * Builds pointer table arrays from a stream and results headers using NSPI; oldPtab defaults to
 * false.
 */
using System.Collections.Generic;
using System.IO;

namespace MELVENIX.Sesam.SifApi.Core;

public interface IPointerTableReader : IPointerTableAdmin
{
    void Create(ref Stream sinFileStream, List<IResultsHeader> results, int nspi, bool oldPtab = false);
}
