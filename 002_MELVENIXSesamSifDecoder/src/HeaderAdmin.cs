/*
 * Holds the decoded NORSAM header and result headers; only subclasses can set them.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class HeaderAdmin : IHeaderAdmin
{
    public INorsamHeader Norsam { get; protected set; }
    public List<IResultsHeader> Results { get; protected set; }
}
