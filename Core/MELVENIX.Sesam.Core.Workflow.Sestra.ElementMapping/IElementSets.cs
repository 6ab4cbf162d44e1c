/*
 * Describes element sets with two-way internal and external element id maps; ElementMapper calls
 * FindElementSets with internal ids.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping
{
    public interface IElementSets
    {
        IDictionary<int, int> InternalToExternalElementIds { get; }

        IDictionary<int, int> ExternalToInternalElementIds { get; }

        IEnumerable<string> FindElementSets(int internalElementId);

        IEnumerable<string> GetElementSets();
    }
}
