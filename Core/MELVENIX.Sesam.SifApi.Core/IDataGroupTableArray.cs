/*
 * Reads the addresses of a data group table's sets from a SIN stream. Two overloads fill a
 * caller-given long array for numberOfAddressesToRead entries and report sizeToRead through an out
 * value, one of them keeping only non-zero addresses. The others return lists of addresses,
 * non-zero positions in insertion order, or a full index set. The onFirstDim flag defaults to
 * true. FirstTimeRead can only be set.
 */
using System.Collections.Generic;
using System.IO;

namespace MELVENIX.Sesam.SifApi.Core;

public interface IDataGroupTableArray
{
    List<long> DataGroupAddresses { get; }

    bool FirstTimeRead { set; }

    void Create(ref Stream sinFileStream, IDataGroupTable dataGroupTable);
    void CreateSetOfAddresses(long[] listOfAddresses, ref Stream sinFileStream, IDataGroupTable dataGroupTable, long numberOfAddressesToRead, out long sizeToRead, bool onFirstDim = true);
    void CreateSetOfNonzeroAddresses(long[] listOfAddresses, ref Stream sinFileStream, IDataGroupTable dataGroupTable, long numberOfAddressesToRead, out long sizeToRead, bool onFirstDim = true);
    List<long> CreateSetOfAddresses(ref Stream sinFileStream, IDataGroupTable dataGroupTable, long numberOfAddressesToRead, bool onFirstDim = true);
    List<long> CreateSetInsertionOrderOfNonZeroPositions(ref Stream sinFileStream, IDataGroupTable dataGroupTable, long numberOfAddressesToRead, bool onFirstDim = true);
    List<long> CreateFullIndexSetOfAddresses(ref Stream sinFileStream, IDataGroupTable dataGroupTable, long numberOfAddressesToRead);
}
