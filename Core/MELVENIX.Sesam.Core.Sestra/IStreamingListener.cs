/*
 * Lookups used during streaming: try-get methods map external or internal element ids to internal
 * node lists or internal element ids. It also supplies the element completion callback.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Sestra
{
    public interface IStreamingListener
    {
        bool GetNodesInternalOnElementExternal(int externalElementId, out List<int> nodesInternal);
        bool GetNodesInternalOnElementInternal(int internalElementId, out List<int> nodesInternal);
        bool GetElementInternalForElementExternal(int externalElementId, out int internalElementId);
        ISestraElementCompletion GetElementCompletion();
    }
}
