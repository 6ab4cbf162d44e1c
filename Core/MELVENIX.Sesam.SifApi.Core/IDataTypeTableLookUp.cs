/*
 * Declares a table of contents for one data type that also holds the calls used when tables from
 * several files are merged: marking merge file numbers, raising counts and index ceilings, and
 * getting or setting index increments.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// Table of contents of one data type that also tracks index ceilings and index increments
    /// while files are merged.
    /// </summary>
    public interface IDataTypeTableLookUp<T> : ITableOfContents<T>
    {
        List<int> MergeFileNumbers { get; }
        void UpdateSecondIndex(int secondIndex);
        void UpdateAssignedCount(int increment);
        void UpdateAssignedCountAndMaxFirstIndex(int increment, int maxIndex);
        void SetMergeFileNumber(int mergeFileNumber);
        bool HasThisMergeFileNumber(int mergeFileNumber);
        void Add(IDataTypeTableLookUp<T> toAdd);
        /// <summary>
        /// Compare and Merge take another table of the same data type and a count of significant
        /// indices; MergeFirst takes only the count.
        /// </summary>
        void Compare(IDataTypeTableLookUp<T> toCompare, int numberOfSignificantIndices);
        void Merge(IDataTypeTableLookUp<T> toMerge, int numberOfSignificantIndices);
        void MergeFirst(int numberOfSignificantIndices);
        /// <summary>
        /// The getters take a merge file number, while the setters take a toIndex and the increment
        /// to store.
        /// </summary>
        int GetFirstIndexIncrement(int mergeFileNumber);
        int GetSecndIndexIncrement(int mergeFileNumber);
        int GetThirdIndexIncrement(int mergeFileNumber);
        void SetFirstIndexIncrement(int toIndex, int indexIncrement);
        void SetSecndIndexIncrement(int toIndex, int indexIncrement);
        void SetThirdIndexIncrement(int toIndex, int indexIncrement);
        string ToStringCompare();
        bool CompareTo(IDataTypeTableLookUp<T> other);
    }
}
