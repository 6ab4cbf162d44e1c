/*
 * Builds bucket file administrators but returns them only as ISifBucketFileAdministrator, so
 * callers never depend on SifBucketFileAdmGeneric; the overload picked decides which of its two
 * constructors runs.
 */
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public static class SifBucketFileAdministratorFactory
{
    /// <summary>
    /// Overload without a stream, taking the buffer-set limit.
    /// </summary>
    public static ISifBucketFileAdministrator Create(string userPath, string name, int fileNumber,
        int maximalNumberOfEntriesInABucket, int maximalDataSizeInMemory, int maxNumberOfSetsInBuffer)
    {
        return new SifBucketFileAdmGeneric(userPath: userPath,
            name: name,
            fileNumber: fileNumber,
            maximalNumberOfEntriesInABucket: maximalNumberOfEntriesInABucket,
            maximalDataSizeInMemory: maximalDataSizeInMemory,
            maxNumberOfSetsInBuffer: maxNumberOfSetsInBuffer);
    }

    /// <summary>
    /// Overload taking a stream, with no buffer-set limit.
    /// </summary>
    public static ISifBucketFileAdministrator Create(string userPath, string name, int fileNumber, Stream sinFileStream,
        int maximalNumberOfEntriesInABucket, int maximalDataSizeInMemory)
    {
        return new SifBucketFileAdmGeneric(userPath: userPath,
            name: name,
            fileNumber: fileNumber,
            sinFileStream: sinFileStream,
            maximalNumberOfEntriesInABucket: maximalNumberOfEntriesInABucket,
            maximalDataSizeInMemory: maximalDataSizeInMemory);
    }
}
