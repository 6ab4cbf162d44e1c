/*
 * Writes a set of ArchiveFile entries as one archive into a caller-supplied stream.
 */
using System.Collections.Generic;
using System.IO;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IArchivingService {
        void Archive (Stream outputStream, IEnumerable<ArchiveFile> files);
    }
}
