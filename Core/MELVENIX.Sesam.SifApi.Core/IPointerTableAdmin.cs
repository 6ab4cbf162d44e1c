/*
 * Exposes the list of pointer table arrays.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public interface IPointerTableAdmin
{
    List<IPointerTableArray> PointerTableArrays { get; }
}
