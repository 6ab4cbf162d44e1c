/*
 * Builds a CreateBucketIndexData from the given arguments unchanged and returns it through its
 * ICreateBucketIndexData interface.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public static class CreateBucketIndexDataFactory
{
    public static ICreateBucketIndexData Create(string userFolder, string name, int ihref, Stream sinFileStream, int sizeOfBuckets, int numberOfDataInMemory)
    {
        return new CreateBucketIndexData(userFolder, name, ihref, sinFileStream, sizeOfBuckets, numberOfDataInMemory);
    }
}
