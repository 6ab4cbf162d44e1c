/*
 * Reads data-group records of a SIN file from a stream. Each record starts with a float holding
 * its length in floats, that float included. The superelement methods take the third float of a
 * record as its global index. Those methods get record positions from an IDataGroupTableArray,
 * seek to each record separately and key results by the local index from a global-to-local map.
 * GetAllDataOnDataGroupTable and the private GetData instead read one contiguous block spanning
 * all positions and slice records out of it. The private helpers throw InvalidDataException on bad
 * addresses or counts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class SequentialBlockRead(Stream sinFileStream)
{
    private const int ZeroOffset = 0;
    private const int ZeroStartIndex = 0;
    private const int NumberOfBytesInAFloat = 4;
    private const int StepEightBytes = 8;
    private const int ReadTwoFloats = 2;

    /// <summary>
    /// Kept as a mutable field because it is passed by reference to the table array, which may
    /// replace it; later reads use whatever it then holds.
    /// </summary>
    private Stream _sinFileStream = sinFileStream;

    /// <summary>
    /// Reads the records at the positions the table array returns for the requested number of data
    /// sets; an empty position list yields an empty dictionary.
    /// </summary>
    public SortedDictionary<int, KeyValuePair<int, double[]>> GetSetOfDataOnDataGroupTableForASuperElement(IDataGroupTable dataGroupTable,
                                                                                                            IDataGroupTableArray dataGroupTableArray,
                                                                                                            SortedDictionary<int, KeyValuePair<int, int>> globalToLocalIndexMap,
                                                                                                            int numberOfDataSetsToRead)
    {
        var peristen = dataGroupTableArray.CreateSetInsertionOrderOfNonZeroPositions(ref _sinFileStream, dataGroupTable, numberOfDataSetsToRead,true);

        if (peristen.Count > 0)
        {
            return GetDataAlt_01(globalToLocalIndexMap, peristen);
        }

        return new SortedDictionary<int, KeyValuePair<int, double[]>>();
    }

    /// <summary>
    /// Same as the method above, but with a new DataGroupTableArray and a word count from
    /// GetWordsToRead over the table's three assigned dimensions.
    /// </summary>
    public SortedDictionary<int, KeyValuePair<int, double[]>> GetAllDataOnDataGroupTableForASuperElement(IDataGroupTable dataGroupTable,SortedDictionary<int, KeyValuePair<int, int>> globalToLocalIndexMap)
    {
        IDataGroupTableArray dataGroupTableArray = new DataGroupTableArray();

        var peristen = dataGroupTableArray.CreateSetInsertionOrderOfNonZeroPositions(ref _sinFileStream,
            dataGroupTable, DataGroupTableDimensionHelpers.GetWordsToRead(
                dataGroupTable.AssignedDimension.First,
                dataGroupTable.AssignedDimension.Second,
                dataGroupTable.AssignedDimension.Third),true);

        if (peristen.Count > 0)
        {
            return GetDataAlt_01(globalToLocalIndexMap, peristen);
        }

        return new SortedDictionary<int, KeyValuePair<int, double[]>>();
    }

    //Determine the smallest and the greatest address and seek to the greatest and read.
    //Now we know how many bytes we have to read in full
    //Behind the scenes the OS will block read the entire chunk of data and store it in main memory
    //We will then parse the bytes using the start address of the block to locate the start of any given numeber of bytes to convert to floats
    //since we only know how many floats we have to convert for each global index
    private SortedDictionary<int, KeyValuePair<int, double[]>> GetData(SortedDictionary<int, KeyValuePair<int, double[]>> globalToLocalIndexMap,IReadOnlyCollection<long> listOfPositions)
    {
        // Positions must ascend: the last one marks the final record, whose length must be read
        // before the block size is known, and GetBlockLength throws if it lies below the first.
        var startAddress = listOfPositions.First();
        var lastAddress = listOfPositions.Last();

        _sinFileStream.Seek(lastAddress, SeekOrigin.Begin);
        var bbuffer = new byte[NumberOfBytesInAFloat];
        _sinFileStream.Read(bbuffer, ZeroOffset, bbuffer.Length);
        var firstValueAsNumberOfFloatsToRead = BitConverter.ToSingle(bbuffer, ZeroStartIndex);

        // Example: start 1000, last 1400 and a final record of 5 floats give 400 + 5 * 4 = 420
        // bytes.
        var totalNumberOfBytesToRead = GetBlockLength(startAddress, lastAddress, firstValueAsNumberOfFloatsToRead);

        var buffer = new byte[totalNumberOfBytesToRead];

        var listOfValues = new SortedDictionary<int, KeyValuePair<int, double[]>>();

        _sinFileStream.Seek(startAddress, SeekOrigin.Begin);
        // A short read returns an empty dictionary, not partial results.
        if (_sinFileStream.Read(buffer, ZeroOffset, totalNumberOfBytesToRead) == totalNumberOfBytesToRead)
        {
            foreach (var address in listOfPositions)
            {
                var index = GetIndexInBlock(address, startAddress, buffer.Length);

                var uno = BitConverter.ToSingle(buffer, index);
                // Non-positive counts are skipped; others need at least three floats, so the
                // global index at byte 8 exists, and the record must fit in the block.
                if (uno > 0)
                {
                    ValidateNumberOfFloats(uno, 3, buffer.Length - index);
                    var globalIndex = (int)BitConverter.ToSingle(buffer, index + 2 * NumberOfBytesInAFloat);
                    if (globalToLocalIndexMap.TryGetValue(globalIndex,out var localIndexInGlobalToLocalIndexMap))
                    {

                        var numberOfFloats = (int)uno;
                        var doubles = new double[numberOfFloats];
                        doubles[0] = uno;

                        for (var cntr = 1; cntr < uno; cntr++)
                        {
                            index += NumberOfBytesInAFloat;
                            doubles[cntr] = BitConverter.ToSingle(buffer, index);
                        }

                        // The value holds the full record, count first; a local index already
                        // present makes Add throw.
                        listOfValues.Add(localIndexInGlobalToLocalIndexMap.Key,new KeyValuePair<int, double[]>(globalIndex,doubles));
                    }
                }
            }
        }

        return listOfValues;
    }

    /// <summary>
    /// Reads each record in place, skipping positions of zero or below and records with a
    /// non-positive count. After the 4-byte count it reads 8 more bytes holding the second float
    /// and the global index. A record whose global index is missing from the map is skipped before
    /// any size check. A matched record must hold at least three floats that fit in the stream from
    /// its address.
    /// </summary>
    private SortedDictionary<int, KeyValuePair<int, double[]>> GetDataAlt_01(SortedDictionary<int, KeyValuePair<int, int>> globalToLocalIndexMap,
                                                                             IEnumerable<long> listOfPositions)
    {
        // Holds the tail of a record; it only ever grows, so it is reused across records and may
        // be longer than the current tail.
        var buffer = Array.Empty<byte>();
        var bufferLength = 0;

        var storeAddress = new byte[StepEightBytes];
        
        var listOfValues = new SortedDictionary<int, KeyValuePair<int, double[]>>();

        foreach (var address in listOfPositions)
        {
            if (address > 0)
            {
                _sinFileStream.Seek(address, SeekOrigin.Begin);
                _sinFileStream.Read(storeAddress, ZeroOffset, NumberOfBytesInAFloat); //read the number of variables
                var uno = BitConverter.ToSingle(storeAddress, ZeroStartIndex);
                if (uno > 0)
                {
                    _sinFileStream.Read(storeAddress, ZeroOffset, StepEightBytes);
                    var globalAddress = BitConverter.ToSingle(storeAddress, NumberOfBytesInAFloat);

                    if (globalToLocalIndexMap.TryGetValue((int)globalAddress, out var localIndexInGlobalToLocalIndexMap))
                    {
                        ValidateNumberOfFloats(uno, 3, _sinFileStream.Length - address);
                        var doubles = new double[(int)uno];
                        doubles[0] = uno;
                        doubles[1] = BitConverter.ToSingle(storeAddress,
                            ZeroStartIndex); //the environment id marked in ResultsFactory

                        doubles[2] = globalAddress;

                        // The first three floats are already known, so a count of 10 reads (10 -
                        // 3) * 4 = 28 bytes.
                        var numberOfBytesToRead = (((int)uno) - 3) * 4;
                        if (bufferLength < numberOfBytesToRead)
                        {
                            Array.Resize(ref buffer, numberOfBytesToRead);
                            bufferLength = numberOfBytesToRead;
                        }

                        _sinFileStream.Read(buffer, ZeroOffset, numberOfBytesToRead);
                        var index = 0;
                        for (var cntr = 3; cntr < uno; cntr++)
                        {
                            doubles[cntr] = BitConverter.ToSingle(buffer, index); //the values                            
                            index += 4;
                        }

                        // A second record mapping to the same local index makes Add throw.
                        listOfValues.Add(localIndexInGlobalToLocalIndexMap.Key,
                            new KeyValuePair<int, double[]>((int)globalAddress, doubles));
                    }
                }
            }            
        }

        return listOfValues;
    }

    /// <summary>
    /// Loads the table's addresses through DataGroupTableArray.Create and reads them as one block
    /// like GetData. Every record with a positive count is kept, whatever its index, and becomes an
    /// ISifData under the table's group name. An empty address list makes First throw, and a short
    /// read returns an empty list.
    /// </summary>
    public List<ISifData> GetAllDataOnDataGroupTable(IDataGroupTable dataGroupTable)
    {
        var sifList = new List<ISifData>();
        IDataGroupTableArray dataGroupTable1 = new DataGroupTableArray();
        dataGroupTable1.Create(ref _sinFileStream, dataGroupTable);

        var arrList = dataGroupTable1.DataGroupAddresses;

        var startAddress = arrList.First();
        var lastAddress = arrList.Last();

        _sinFileStream.Seek(lastAddress, SeekOrigin.Begin);
        var bbuffer = new byte[4];
        _sinFileStream.Read(bbuffer, 0, bbuffer.Length);
        var firstValueAsNumberOfFloatsToRead = BitConverter.ToSingle(bbuffer, 0);

        var totalNumberOfBytesToRead = GetBlockLength(startAddress, lastAddress, firstValueAsNumberOfFloatsToRead);

        var buffer = new byte[totalNumberOfBytesToRead];

        _sinFileStream.Seek(startAddress, SeekOrigin.Begin);
        if (_sinFileStream.Read(buffer, 0, totalNumberOfBytesToRead) == totalNumberOfBytesToRead)
        {
            foreach (var address in arrList)
            {
                var floatList = new List<float>();

                var index = GetIndexInBlock(address, startAddress, buffer.Length);

                var uno = BitConverter.ToSingle(buffer, index);
                if (uno > 0)
                {
                    // One float is enough here because no index is taken from the record.
                    ValidateNumberOfFloats(uno, 1, buffer.Length - index);
                    floatList.Add(uno);
                    for (var cntr = 1; cntr < uno; cntr++)
                    {
                        index += 4;
                        floatList.Add(BitConverter.ToSingle(buffer, index));
                    }

                    sifList.Add(SifDataFactory.Create(dataGroupTable.DataGroupName, floatList));
                }
            }
        }

        return sifList;
    }

    /// <summary>
    /// Covers the span from the first to the last address plus the last record. A zero count there
    /// is allowed, yet Math.Max still includes its 4-byte count word. The count must fit in the
    /// stream after lastAddress. Lengths above Array.MaxLength throw before the int cast.
    /// </summary>
    private int GetBlockLength(long startAddress, long lastAddress, float numberOfFloatsAtLastAddress)
    {
        if (startAddress < 0 || lastAddress < startAddress)
        {
            throw new InvalidDataException("SequentialBlockRead - Invalid address range " + startAddress.ToString(CultureInfo.InvariantCulture) + " - " + lastAddress.ToString(CultureInfo.InvariantCulture));
        }

        ValidateNumberOfFloats(numberOfFloatsAtLastAddress, 0, _sinFileStream.Length - lastAddress);
        var length = lastAddress - startAddress + Math.Max((long)numberOfFloatsAtLastAddress, 1) * NumberOfBytesInAFloat;
        if (length > Array.MaxLength)
        {
            throw new InvalidDataException("SequentialBlockRead - Block length too large " + length.ToString(CultureInfo.InvariantCulture));
        }

        return (int)length;
    }

    /// <summary>
    /// The offset must leave room for a 4-byte count, so an address before the start or in the
    /// block's last three bytes throws.
    /// </summary>
    private static int GetIndexInBlock(long address, long startAddress, int blockLength)
    {
        var index = address - startAddress;
        if (index < 0 || index > blockLength - NumberOfBytesInAFloat)
        {
            throw new InvalidDataException("SequentialBlockRead - Address outside block " + address.ToString(CultureInfo.InvariantCulture));
        }

        return (int)index;
    }

    /// <summary>
    /// Rejects counts below the minimum, fractional counts and counts whose bytes exceed
    /// availableBytes. The negated comparison also rejects NaN, since comparisons with NaN are
    /// false. Example: 3.5 fails, and 6 with 20 available bytes fails because 24 &gt; 20.
    /// </summary>
    private static void ValidateNumberOfFloats(float numberOfFloats, int minimumNumberOfFloats, long availableBytes)
    {
        if (!(numberOfFloats >= minimumNumberOfFloats) || numberOfFloats != MathF.Floor(numberOfFloats) ||
            (double)numberOfFloats * NumberOfBytesInAFloat > availableBytes)
        {
            throw new InvalidDataException("SequentialBlockRead - Invalid number of values " + numberOfFloats.ToString(CultureInfo.InvariantCulture));
        }
    }
}
