/*
 * Declares the contract for one data type's index dimension. Indices are added, optionally with a
 * name and a long position, and a long array is kept for each ISifIndex. Bounds are exposed for up
 * to three index levels, along with a repeat code.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    using System.Collections.Generic;

    public interface ISifDataTypeDimension
    {
        void AddIndex();
        void AddIndex(ISifIndex sifIndex);
        void AddIndex(ISifIndex sifIndex, out long[] arr);
        void AddIndex(string name, ISifIndex sifIndex, long position);
        long Position { get; set; }
        void UpdateArr(long[] arr);
        SifIndexType IndexType { get; }
        /// <summary>
        /// The dictionary's default comparer uses ISifIndex's IEquatable Equals together with
        /// GetHashCode, so implementations must keep the two consistent for lookups to match.
        /// </summary>
        Dictionary<ISifIndex, long[]> GetListOnIndex { get; }
        void ClearLists();
        void Close();

        int NumberOfIndices { get; }
        int MaxFirstIndex { get; }
        int MinFirstIndex { get; }
        int MaxSecndIndex { get; }
        int MinSecndIndex { get; }
        int MaxThirdIndex { get; }
        int MinThirdIndex { get; }
        SifIndexRepeatCode IndexRepeatCode { get; }
    }
}
