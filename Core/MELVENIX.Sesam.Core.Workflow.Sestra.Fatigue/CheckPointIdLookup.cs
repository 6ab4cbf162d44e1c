using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

/// <summary>
/// Resolves check point ids by element id.
/// </summary>
public sealed class CheckPointIdLookup
{
    /// <summary>
    /// Maps internal element ids, not element numbers, to their check point ids.
    /// </summary>
    private readonly IReadOnlyDictionary<int, IReadOnlyList<int>> internalElementIdToCheckPointIds;

    /// <summary>
    /// Initializes a new instance of the <see cref="CheckPointIdLookup"/> class.
    /// </summary>
    public CheckPointIdLookup(
        IReadOnlyDictionary<int, IReadOnlyList<int>> internalElementIdToCheckPointIds)
    {
        this.internalElementIdToCheckPointIds = internalElementIdToCheckPointIds;
    }

    /// <summary>
    /// Tries to get check point ids for an element.
    /// </summary>
    public bool TryGetCheckPointIds(int internalElementId, out IReadOnlyList<int> checkPointIds)
    {
        return internalElementIdToCheckPointIds
            .TryGetValue(internalElementId, out checkPointIds!);
    }
}
