/*
 * Model lookups for blocked external element ids and external-to-internal node id mapping.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Sestra
{
    public interface IFiniteElementModelInfo
    {
        IEnumerable<int> GetBlockedElementsExternal();
        int GetInternalNodeId(int externalNodeId);
    }
}
