/*
 * Resolves element set names to the internal ids of their elements.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Listeners
{
    public interface IElementSelector
    {
        IEnumerable<int> GetElementsInternalInSets(IEnumerable<string> elementSets);
    }
}
