/*
 * Defines an index of up to three integer levels that can be compared, ordered and serialized. It
 * is written to and read from binary bucket streams. Reading can either compare the next index
 * against this one or return that index.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    using System;
    using System.IO;

    public interface ISifIndex : IEquatable<ISifIndex>, IComparable<ISifIndex>
    {
        int FirstIndex { get; }
        int SecndIndex { get; }
        int ThirdIndex { get; }

        bool NoIndex();
        ISifIndex SetNoIndex();
        byte[] GetAsBytes();
        bool ReadIndexAndCompare(BinaryReader binaryBucketReader);
        ISifIndex GetNextIndex(BinaryReader binaryBucketReader);
        void WriteIndex(BinaryWriter binaryBucketWriter);
        long SizeOfIndexPackage();
        int  SizeOfIndices();
        int CompareTwoIndices(ISifIndex other );
        /// <summary>
        /// Callers that omit the flag pass false.
        /// </summary>
        bool CompareIndexAndReturnTrueIfOtherIsBigger(ISifIndex other, bool swapFirstAndSecondIndex = false);
        void CompareIndicesAndUpdateThisIfOtherIsBigger(ISifIndex other, bool swapFirstAndSecondIndex = false);
    }
}
