/*
 * Lists available packages by required tag, installs a package, and resolves its package and lib
 * folders.
 */
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IPackageManager {
        IEnumerable<Package> GetAvailablePackages (string requiredTag);

        string GetPackageFolder (Package package);

        string GetLibFolder (Package package);

        Package Install (Package package);
    }
}
