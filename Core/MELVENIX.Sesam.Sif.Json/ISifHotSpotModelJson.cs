/*
 * Read-only contract that pairs a header with a list of hot spots.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Json
{
    public interface ISifHotSpotModelJson
    {
        public SifHeaderJson Header { get; }
        public List<SifHotSpotJson> Hotspots { get; }
    }
}
