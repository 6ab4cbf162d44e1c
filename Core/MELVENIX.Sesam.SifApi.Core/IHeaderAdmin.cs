/*
 * Exposes the list of results headers held by a header administrator.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;
public interface IHeaderAdmin
{
    List<IResultsHeader> Results { get; }
}
