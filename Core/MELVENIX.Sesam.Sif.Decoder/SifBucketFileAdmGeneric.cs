/*
 * Concrete bucket file administrator that adds no members of its own: it inherits its behaviour
 * from SifBucketFileAdmBase, exposes it through ISifBucketFileAdministrator, and has two
 * constructors that pass their arguments by name, unchanged, to the matching base constructors.
 */
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
///     Class SifBucketFileAdmGeneric.
/// </summary>
/// <seealso cref="SifBucketFileAdmBase" />
public class SifBucketFileAdmGeneric : SifBucketFileAdmBase, ISifBucketFileAdministrator
{
    /// <summary>
    /// Buffered variant with no stream; maxNumberOfSetsInBuffer is handed on to the base.
    /// </summary>
    public SifBucketFileAdmGeneric(string userPath, string name, int fileNumber, int maximalNumberOfEntriesInABucket,
        int maximalDataSizeInMemory, int maxNumberOfSetsInBuffer) : base(userPath: userPath,
        name: name,
        fileNumber: fileNumber,
        maximalNumberOfEntriesInABucket: maximalNumberOfEntriesInABucket,
        maximalDataSizeInMemory: maximalDataSizeInMemory,
        maxNumberOfSetsInBuffer: maxNumberOfSetsInBuffer)
    {
    }

    /// <summary>
    /// Stream variant; it takes no buffer-set limit, so none is forwarded to the base.
    /// </summary>
    public SifBucketFileAdmGeneric(string userPath, string name, int fileNumber, Stream sinFileStream,
        int maximalNumberOfEntriesInABucket, int maximalDataSizeInMemory)
        : base(userPath: userPath,
            name: name,
            fileNumber: fileNumber,
            sinFileStream: sinFileStream,
            maximalNumberOfEntriesInABucket: maximalNumberOfEntriesInABucket,
            maximalDataSizeInMemory: maximalDataSizeInMemory)
    {
    }
}
