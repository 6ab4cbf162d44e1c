/*
 * A pointer table array exposed as a list of long records.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public interface IPointerTableArray
{
    List<long> PointerTableRecordArray { get; }
}
