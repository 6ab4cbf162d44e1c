namespace MELVENIX.Sesam.SifApi.Core
{
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// The files found for the superelement types of a hierarchy, keyed by superelement type
    /// (SELTYP), with the types whose file was looked for and not found, and the type of the
    /// top level.
    /// </summary>
    public sealed class ResolvedFileSet
    {
        public ResolvedFileSet(IReadOnlyDictionary<int, FileInfo> files, IReadOnlyDictionary<int, string> missingFiles, int rootSeltyp)
        {
            Files = files;
            MissingFiles = missingFiles;
            RootSeltyp = rootSeltyp;
        }

        public IReadOnlyDictionary<int, FileInfo> Files { get; }

        /// <summary>
        /// The file name that was looked for, by superelement type.
        /// </summary>
        public IReadOnlyDictionary<int, string> MissingFiles { get; }

        public int RootSeltyp { get; }
    }
}
