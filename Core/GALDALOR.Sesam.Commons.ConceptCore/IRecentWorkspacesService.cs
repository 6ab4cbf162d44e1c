/*
 * Contract for adding, updating, listing and removing entries for recently used workspaces.
 */
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public interface IRecentWorkspacesService
{
    void AddOrUpdateRecentWorkspaceItem(RecentWorkspaceItem item);
    IEnumerable<RecentWorkspaceItem> GetRecentWorkspaceItems(bool reload = false);
    void RemoveRecentWorkspaceItem(RecentWorkspaceItem item);
}
