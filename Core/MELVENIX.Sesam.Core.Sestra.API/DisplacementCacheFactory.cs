/*
 * Picks the displacement cache implementation. A file-backed cache gets the relevant nodes and
 * working folder, while the in-memory cache gets only the node count and transformer.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.Core.Sestra.Utilities;

namespace MELVENIX.Sesam.Core.Sestra.API
{
    public static class DisplacementCacheFactory
    {
        public static IDisplacementCache Create(bool useFile, int numberOfNodes, IEnumerable<int> relevantNodes, string workingFolder, IDisplacementTransformer displacementTransformer)
        {
            if (useFile)
            {
                return new DisplacementFileCache(numberOfNodes, relevantNodes, workingFolder, displacementTransformer);
            }
            else
            {
                // Here relevantNodes and workingFolder are ignored.
                return new DisplacementMemoryCache(numberOfNodes, displacementTransformer);
            }
        }
    }
}
