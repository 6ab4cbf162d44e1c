namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    /// <summary>
    /// Convenience overloads that build a Package containing only Id and Version.
    /// </summary>
    public static class PackageManagerExtensions
    {
        /// <summary>
        ///     Installes the package using the provided package description.
        /// </summary>
        /// <param name="packageManager">Package manager service.</param>
        /// <param name="id">Package ID.</param>
        /// <param name="version">Package version.</param>
        public static Package Install(this IPackageManager packageManager, string id, string version)
        {
            return packageManager.Install(new Package { Id = id, Version = version });
        }

        /// <summary>
        ///     Returns the path to the package folder.
        /// </summary>
        /// <param name="packageManager">Package manager service.</param>
        /// <param name="id">Package ID.</param>
        /// <param name="version">Package version.</param>
        public static string GetPackageFolder(this IPackageManager packageManager, string id, string version)
        {
            return packageManager.GetPackageFolder(new Package { Id = id, Version = version });
        }

        /// <summary>
        ///     Returns the path to the assembly folder of a package.
        /// </summary>
        /// <param name="packageManager">Package manager service.</param>
        /// <param name="id">Package ID.</param>
        /// <param name="version">Package version.</param>
        public static string GetLibFolder(this IPackageManager packageManager, string id, string version)
        {
            return packageManager.GetLibFolder(new Package { Id = id, Version = version });
        }
    }
}
