/*
 * Sizes for entries keyed by one, two or three indices of 4 each; each bucket size adds 8, giving
 * 12, 16 and 20.
 */
namespace MELVENIX.Sesam.SifApi.Core;

public static class BucketFileOneSizes
{
    public const int SizeIndicesInt = 4;
    public const int SizeIndicesPair = SizeIndicesInt + SizeIndicesInt;
    public const int SizeIndicesTriple = SizeIndicesInt + SizeIndicesInt + SizeIndicesInt;
    public const long SizeBucketInt = SizeIndicesInt + 8;
    public const long SizeBucketPair = SizeIndicesPair + 8;
    public const long SizeBucketTriple = SizeIndicesTriple + 8;
}
