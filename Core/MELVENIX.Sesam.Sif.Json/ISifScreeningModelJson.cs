/*
 * Read-only contract that pairs a header with a list of screening elements.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Json
{
    public interface ISifScreeningModelJson
    {
        public SifHeaderJson Header { get; }
        public List<SifScreeningElementJson> ScreeningElements { get; }
    }
}
