using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Whether the current Windows user holds given rights on a folder: some allow rule of the user or one of
    /// the user's groups grants them all, and no deny rule of theirs takes any of them away.
    /// </summary>
    public class CurrentUserAccessControl
    {
        public bool HasAccess(DirectoryInfo directory, FileSystemRights rights)
        {
            var identity = WindowsIdentity.GetCurrent();
            var sids = new HashSet<SecurityIdentifier> { identity.User };
            foreach (var group in identity.Groups ?? new IdentityReferenceCollection())
            {
                if (group is SecurityIdentifier sid) sids.Add(sid);
            }

            FileSystemRights allowed = 0, denied = 0;
            foreach (FileSystemAccessRule rule in directory.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier)))
            {
                if (!sids.Contains((SecurityIdentifier)rule.IdentityReference)) continue;
                if (rule.AccessControlType == AccessControlType.Allow) allowed |= rule.FileSystemRights;
                else denied |= rule.FileSystemRights;
            }

            return (allowed & rights) == rights && (denied & rights) == 0;
        }
    }
}
