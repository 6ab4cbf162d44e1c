using Ionic.Zip;
using System.Collections.Generic;
using System.IO;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    public class ArchiveFile
    {
        /// <summary>
        ///     Creates an instance of new <see cref="ArchiveFile" />.
        /// </summary>
        /// <param name="source">Source file path to include.</param>
        /// <param name="directoryPathInArchive">Path to store in within archive.</param>
        public ArchiveFile(string source, string directoryPathInArchive = null)
        {
            Source = source;
            DirectoryPathInArchive = directoryPathInArchive;
        }

        public string Source { get; set; }
        public string DirectoryPathInArchive { get; set; }
    }

    public class ArchivingService : IArchivingService
    {
        public void Archive(Stream outputStream, IEnumerable<ArchiveFile> files)
        {
            using (var zipFile = new ZipFile())
            {
                foreach (ArchiveFile archiveFile in files) {
                    // A null directory path is passed through to DotNetZip's AddFile. Adding two
                    // files with the same archive path throws.
                    zipFile.AddFile(archiveFile.Source, archiveFile.DirectoryPathInArchive);
                }

                // The archive is written to the caller's stream, which stays open afterwards.
                zipFile.Save(outputStream);
            }
        }
    }
}
