/*
 * Holds the working state for building a bucket index from a SIN stream. That state is a bucket
 * file administrator created over the stream, a data group table array, an address buffer, and
 * counters and first and last indices that callers update through public setters.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class CreateBucketIndexData : ICreateBucketIndexData
{
    public string Name { get; }

    public ISifBucketFileAdministrator BucketFileAdm { get; }

    public IDataGroupTableArray DataGroupTableArray { get; }

    public long[] SetOfAddresses { get; }
    public long NumberOfAddressesRead { get; set; }

    public long NumberOfAddressesUsed { get; set; }

    public int Idx { get; set; }
    public ISifIndex FirstIndexInBucket { get; set; }
    public ISifIndex LastIndexInBucket { get; set; }
    public int NumberOfEntriesInCurrentBucket { get; set; }
    public int Count { get; set; }
    public int MaxFirstIndex { get; set; }
    public int MaxSecndIndex { get; set; }
    public int MaxThirdIndex { get; set; }



    public CreateBucketIndexData(string userFolder, string name, int ihref, Stream sinFileStream, int sizeOfBuckets, int numberOfDataInMemory)
    {
        Name = name;
        BucketFileAdm = SifBucketFileFactory.CreateSin(userFolder, Name, ihref ,sinFileStream, sizeOfBuckets, numberOfDataInMemory);
        DataGroupTableArray = DataGroupTableArrayFactory.Create();
        // The address buffer has one slot per bucket entry, using the same sizeOfBuckets given to
        // the bucket file administrator.
        SetOfAddresses = new long[sizeOfBuckets];
        NumberOfAddressesRead = 0;
        NumberOfAddressesUsed = 0;
        Idx = 0;
        FirstIndexInBucket = SifIndexFactory.Create(0);
        LastIndexInBucket = SifIndexFactory.Create(0);
        NumberOfEntriesInCurrentBucket = 0;
        Count = 0;
        // The three maximum indices start at -1, while all counters start at 0.
        MaxFirstIndex = -1;
        MaxSecndIndex = -1;
        MaxThirdIndex = -1;
    }


   
   


}
