/*
 * Mutable state for building the bucket indices of one named data type: its bucket administrator,
 * table array and address buffer, and counts of addresses read and used. It also holds the current
 * bucket's bounds and entry count, and the maximum indices.
 */
namespace MELVENIX.Sesam.SifApi.Core;

public interface ICreateBucketIndexData
{
    string Name { get; }
    ISifBucketFileAdministrator BucketFileAdm { get; }
    IDataGroupTableArray DataGroupTableArray { get; }
    long[] SetOfAddresses { get; }
    long NumberOfAddressesRead { get; set; }
    long NumberOfAddressesUsed { get; set; }
    int Idx { get; set; }
    ISifIndex FirstIndexInBucket { get; set; }
    ISifIndex LastIndexInBucket { get; set; }
    int NumberOfEntriesInCurrentBucket { get; set; }
    int Count { get; set; }
    int MaxFirstIndex { get; set; }
    int MaxSecndIndex { get; set; }
    int MaxThirdIndex { get; set; }
}
