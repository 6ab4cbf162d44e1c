/*
 * Thin entry point that forwards every call to SifBucketFileAdministratorFactory, so both
 * factories yield the same kind of administrator.
 */
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public static class SifBucketFileFactory
{
    public static ISifBucketFileAdministrator Create(string userPath, string name, int fileNumber,
        int maximalNumberOfEntriesInABucket, int maximalDataSizeInMemory, int maxNumberOfSetsInBuffer)
    {
        return SifBucketFileAdministratorFactory.Create(userPath: userPath, name: name, fileNumber: fileNumber,
            maximalNumberOfEntriesInABucket: maximalNumberOfEntriesInABucket,
            maximalDataSizeInMemory: maximalDataSizeInMemory,
            maxNumberOfSetsInBuffer: maxNumberOfSetsInBuffer);
    }

    /// <summary>
    /// A separate name is used for the stream overload, which has no buffer-set limit and reaches
    /// the stream constructor.
    /// </summary>
    public static ISifBucketFileAdministrator CreateSin(string userPath, string name, int fileNumber,
        Stream sinFileStream, int maximalNumberOfEntriesInABucket, int maximalDataSizeInMemory)
    {
        return SifBucketFileAdministratorFactory.Create(userPath: userPath, name: name, fileNumber: fileNumber,
            sinFileStream: sinFileStream,
            maximalNumberOfEntriesInABucket: maximalNumberOfEntriesInABucket,
            maximalDataSizeInMemory: maximalDataSizeInMemory);
    }
}
