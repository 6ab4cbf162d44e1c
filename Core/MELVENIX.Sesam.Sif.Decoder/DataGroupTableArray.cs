/*
 * Reads the address table stored at a data group's table address, where each 8-byte entry encodes
 * the file position of one record. Create reads the whole allocated table at once and keeps the
 * result in DataGroupAddresses. The other public methods read the table in chunks through a shared
 * cursor (NextPosition, DataSizeRead). The first call sets the cursor to the table start, later
 * calls advance it, and setting FirstTimeRead back to true restarts it. Entries are converted with
 * GetConvertedAddress3 and kept only if positive and inside the file; some variants drop the rest,
 * others put 0 in their slot so positions stay aligned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
///     Table found below DataGroupTable in the sin file. Made of 8 bytes Addresses where ISifData Read/Write Objects
///     are located in the table.
/// </summary>
public class DataGroupTableArray : IDataGroupTableArray
{
    /// <summary>
    /// Bytes of table consumed so far. The chunked Store methods add to it, while StoreData
    /// replaces it.
    /// </summary>
    private int NumberOfBytesDecoded { get; set; }

    public DataGroupTableArray()
    {
        DataSizeRead = 0;
        NextPosition = 0;
        MaxNumberOfWordsToRead = 0;
        FirstTimeRead = true;
    }

    /// <summary>
    /// Upper bound used by AddressIn8BytesIsOk. The chunked path captures it only on the first
    /// read, while ReadDataToBuffer refreshes it on every call.
    /// </summary>
    private long FileLength { get; set; }

    private long DataSizeRead { get; set; }
    private long NextPosition { get; set; }
    /// <summary>
    /// Total number of entries in the allocated dimensions. GetDataGroupAddresses stops once
    /// DataSizeRead reaches it.
    /// </summary>
    private long MaxNumberOfWordsToRead { get; set; }

    #region IDataGroupTableArray Members

    /// <summary>
    /// Returns up to numberOfAddressesToRead valid addresses. Zero and out-of-range entries are
    /// skipped without being counted, so the call can consume more table entries than it returns.
    /// </summary>
    public List<long> CreateSetInsertionOrderOfNonZeroPositions(ref Stream sinFileStream,
        IDataGroupTable dataGroupTable,
        long numberOfAddressesToRead, bool onFirstDim = true)
    {
        if (FirstTimeRead)
        {
            DataSizeRead = 0;
            // Address of data group records
            NextPosition = dataGroupTable.DataGroupTableAddress;

            MaxNumberOfWordsToRead =
                DataGroupTableDimensionHelpers.GetWordsToRead(dataGroupTable.AllocatedDimension.First,
                    dataGroupTable.AllocatedDimension.Second,
                    dataGroupTable.AllocatedDimension.Third);

            FirstTimeRead = false;
            FileLength = sinFileStream.Length;
        }

        return GetDataGroupAddresses(sinFileStream, numberOfAddressesToRead);
    }

    public void Create(ref Stream sinFileStream, IDataGroupTable dataGroupTable)
    {
        var buffer = ReadDataToBuffer(ref sinFileStream, dataGroupTable, out var sizeToRead);
        StoreData(sizeToRead, ref buffer);
    }

    /// <summary>
    /// Fills listOfAddresses by table position, reading from the shared cursor. When nothing is
    /// left to read, the whole array is zeroed. The array must have at least as many slots as
    /// entries read.
    /// </summary>
    public void CreateSetOfAddresses(long[] listOfAddresses, ref Stream sinFileStream, IDataGroupTable dataGroupTable,
        long numberOfAddressesToRead,
        out long sizeToRead, bool onFirstDim = true)
    {
        var buffer = ReadDataToBufferNext(ref sinFileStream, dataGroupTable, numberOfAddressesToRead, out sizeToRead);
        if (sizeToRead > 0)
        {
            StoreDataSetOfAddressesTableIndex(listOfAddresses, sizeToRead, ref buffer);
        }
        else
        {
            for (var i = 0; i < listOfAddresses.Length; i++)
                listOfAddresses[i] = 0;
        }
    }

    /// <summary>
    /// Like CreateSetOfAddresses, but packs valid addresses to the front. sizeToRead is replaced by
    /// the number of valid addresses, and slots after that keep their old contents.
    /// </summary>
    public void CreateSetOfNonzeroAddresses(long[] listOfAddresses, ref Stream sinFileStream,
        IDataGroupTable dataGroupTable, long numberOfAddressesToRead,
        out long sizeToRead, bool onFirstDim = true)
    {
        var buffer = ReadDataToBufferNext(ref sinFileStream, dataGroupTable, numberOfAddressesToRead, out sizeToRead);
        if (sizeToRead > 0)
        {
            StoreDataSetOfAddresses(listOfAddresses, sizeToRead, ref buffer, out sizeToRead);
        }
        else
        {
            for (var i = 0; i < listOfAddresses.Length; i++)
                listOfAddresses[i] = 0;
        }
    }

    public List<long> CreateSetOfAddresses(ref Stream sinFileStream, IDataGroupTable dataGroupTable,
        long numberOfAddressesToRead,
        bool onFirstDim = true)
    {
        var buffer = ReadDataToBufferNext(ref sinFileStream, dataGroupTable, numberOfAddressesToRead,
            out var sizeToRead);

        // Index-pair groups need positional results so that entry i still maps to slot i. Other
        // groups get only the valid addresses.
        return CoreDefinitions.IsTableDataIndexPair(dataGroupTable.DataGroupName)
            ? StoreDataSetOfAddressesTableIndex(sizeToRead, ref buffer)
            : StoreDataSetOfAddresses(sizeToRead, ref buffer);
    }

    public List<long> CreateFullIndexSetOfAddresses(ref Stream sinFileStream, IDataGroupTable dataGroupTable,
        long numberOfAddressesToRead)
    {
        var buffer = ReadDataToBufferNext(ref sinFileStream, dataGroupTable, numberOfAddressesToRead,
            out var sizeToRead);
        return StoreDataSetOfAddressesTableIndex(sizeToRead, ref buffer);
    }

    // Used by Block::Update
    public List<long> DataGroupAddresses { get; private set; }
    /// <summary>
    /// Setting this to true makes the next chunked call restart at the table's start address with a
    /// zero entry count.
    /// </summary>
    public bool FirstTimeRead { private get; set; }

    #endregion

    private List<long> GetDataGroupAddresses(Stream sinFileStream, long numberOfAddressesToRead)
    {
        var iListOfDataGroupAddresses = new List<long>();

        // Chunks are capped at 8 MiB (1,048,576 addresses), so a large request does not allocate
        // one huge buffer. A request for 100 addresses uses an 800-byte buffer.
        var dataGroupAddressesLength = Math.Min(4 * 1024 * 1024 * 2L, numberOfAddressesToRead * 8);
        var dataGroupAddressesInByte = new byte[dataGroupAddressesLength];
        sinFileStream.Seek(NextPosition, SeekOrigin.Begin);
        var actualNumberOfAddressesToRead = 0;
        do
        {
            // Each pass reads the smallest of three amounts: the buffer capacity, the addresses
            // still wanted and the entries left in the table.
            var thisReadAddresses = Math.Min(dataGroupAddressesInByte.Length / 8,
                Math.Min(numberOfAddressesToRead - actualNumberOfAddressesToRead,
                    MaxNumberOfWordsToRead - DataSizeRead));
            sinFileStream.Read(dataGroupAddressesInByte, 0, (int)thisReadAddresses * 8);
            var location = 0;
            for (var i = 0; i < thisReadAddresses; i++)
            {
                var notOnRealFormat = BitConverter.ToInt64(dataGroupAddressesInByte, location);
                if (notOnRealFormat > 0)
                {
                    var address = StaticHelper.GetConvertedAddress3(notOnRealFormat);
                    if (AddressIn8BytesIsOk(address))
                    {
                        iListOfDataGroupAddresses.Add(address);
                        actualNumberOfAddressesToRead++;
                    }
                }

                location += 8;
            }

            // The cursor advances by entries read, not by addresses kept, so the next call
            // continues after the last entry examined.
            DataSizeRead += thisReadAddresses;
            NextPosition += 8 * thisReadAddresses;
        } while (actualNumberOfAddressesToRead < numberOfAddressesToRead && DataSizeRead < MaxNumberOfWordsToRead);

        return iListOfDataGroupAddresses;
    }


    // Get the data at this address
    private byte[] ReadDataToBuffer(ref Stream sinFileStream, IDataGroupTable dataGroupTable, out long sizeToRead)
    {
        // In case the sin file is larger than the file read stream length
        // Happens if SifTestToolbox does not finish writing previous records.
        FileLength = sinFileStream.Length;

        var dataGroupTableAddress = dataGroupTable.DataGroupTableAddress;
        var dimension = dataGroupTable.AllocatedDimension;
        sizeToRead = DataGroupTableDimensionHelpers.GetWordsToRead(dimension.First, dimension.Second,
            dimension.Third);

        // The address table cannot extend beyond the end of the file.
        var wordsAvailable = Math.Max(0L, (FileLength - dataGroupTableAddress) / 8);
        // The count is clamped to what fits between the table address and the file end. A table at
        // 1000 in an 1800-byte file leaves 100 words, so an allocation of 150 is cut to 100. A
        // table address past the end gives 0.
        sizeToRead = Math.Clamp(sizeToRead, 0L, wordsAvailable);

        var totalSize = sizeToRead * 8;
        var buffer = new byte[totalSize];
        // This read ignores the shared cursor and always starts at the table address.
        sinFileStream.Seek(dataGroupTableAddress, SeekOrigin.Begin);
        sinFileStream.Read(buffer, 0, buffer.Length);
        return buffer;
    }

    private byte[] ReadDataToBufferNext(ref Stream sinFileStream, IDataGroupTable dataGroupTable,
        long numberOfAddressesToRead, out long sizeToRead)
    {
        // The shared cursor is set up only on the first chunked call; after that each call picks
        // up where the previous one ended.
        if (FirstTimeRead)
        {
            DataSizeRead = 0;
            // Address of data group records
            NextPosition = dataGroupTable.DataGroupTableAddress;
            FirstTimeRead = false;
            FileLength = sinFileStream.Length;
        }

        // In case the sin file is larger than the file read stream length
        // Happens if SifTestToolbox does not finish writing previous records.
        var dimension = dataGroupTable.AllocatedDimension;
        var allocatedSize = DataGroupTableDimensionHelpers.GetWordsToRead(dimension.First, dimension.Second,
            dimension.Third);

        // Never reads past the allocated table. With 150 allocated, 120 already read and 50
        // requested, only 30 entries are read.
        sizeToRead = Math.Min(numberOfAddressesToRead, allocatedSize - DataSizeRead);

        var totalSize = sizeToRead * 8;
        var buffer = new byte[totalSize];
        sinFileStream.Seek(NextPosition, SeekOrigin.Begin);
        sinFileStream.Read(buffer, 0, (int)sizeToRead * 8);

        // The cursor moves by entries read, whether or not they later turn out to be valid.
        DataSizeRead += sizeToRead;
        NextPosition += 8 * sizeToRead;

        return buffer;
    }


    // Split buffer into dimension * 64 bits address format
    private List<long> StoreDataSetOfAddresses(long dimension, ref byte[] buffer)
    {
        // Compacting variant: entries that are zero, negative or convert to a position outside the
        // file are dropped, so the result can be shorter than dimension.
        var iListOfDataGroupAddresses = new List<long>();
        var numberOfBytesDecoded = 0;
        if (dimension > 0)
        {
            numberOfBytesDecoded = 0;
            for (long i = 0; i < dimension; i++)
            {
                var notOnRealFormat = BitConverter.ToInt64(buffer, numberOfBytesDecoded);
                if (notOnRealFormat > 0)
                {
                    var address = StaticHelper.GetConvertedAddress3(notOnRealFormat);
                    if (AddressIn8BytesIsOk(address))
                        iListOfDataGroupAddresses.Add(address);
                }

                numberOfBytesDecoded += 8;
            }
        }

        NumberOfBytesDecoded += numberOfBytesDecoded;
        return iListOfDataGroupAddresses;
    }

    // Split buffer into dimension * 64 bits address format
    private List<long> StoreDataSetOfAddressesTableIndex(long dimension, ref byte[] buffer)
    {
        // Positional variant: one result per entry, with 0 standing for any entry that is
        // non-positive or converts to a position outside the file.
        var iListOfDataGroupAddresses = new List<long>();
        var numberOfBytesDecoded = 0;
        if (dimension > 0)
        {
            numberOfBytesDecoded = 0;
            for (long i = 0; i < dimension; i++)
            {
                var notOnRealFormat = BitConverter.ToInt64(buffer, numberOfBytesDecoded);
                if (notOnRealFormat > 0)
                {
                    var address = StaticHelper.GetConvertedAddress3(notOnRealFormat);
                    if (AddressIn8BytesIsOk(address))
                    {
                        iListOfDataGroupAddresses.Add(address);
                    }
                    else
                    {
                        iListOfDataGroupAddresses.Add(0);
                    }
                }
                else
                {
                    iListOfDataGroupAddresses.Add(0);
                }

                numberOfBytesDecoded += 8;
            }
        }

        NumberOfBytesDecoded += numberOfBytesDecoded;
        return iListOfDataGroupAddresses;
    }


    /// <summary>
    /// Array form of the positional variant. A non-positive entry sets its slot to 0, but an entry
    /// that converts to an out-of-file position leaves the slot as it was.
    /// </summary>
    private void StoreDataSetOfAddressesTableIndex(long[] dataGroupAddresses, long dimension, ref byte[] buffer)
    {
        // total size = dimension *8;
        var numberOfBytesDecoded = 0;
        if (dimension > 0)
        {
            numberOfBytesDecoded = 0;
            for (long i = 0; i < dimension; i++)
            {
                var notOnRealFormat = BitConverter.ToInt64(buffer, numberOfBytesDecoded);
                if (notOnRealFormat > 0)
                {
                    var address = StaticHelper.GetConvertedAddress3(notOnRealFormat);
                    if (AddressIn8BytesIsOk(address))
                        dataGroupAddresses[i] = address;
                }
                else
                {
                    dataGroupAddresses[i] = 0;
                }

                numberOfBytesDecoded += 8;
            }
        }

        NumberOfBytesDecoded += numberOfBytesDecoded;
    }

    /// <summary>
    /// sizeRead counts the valid addresses written. They land in slots 0 to sizeRead-1, in table
    /// order.
    /// </summary>
    private void StoreDataSetOfAddresses(long[] dataGroupAddresses, long dimension, ref byte[] buffer,
        out long sizeRead)
    {
        // total size = dimension *8;
        var numberOfBytesDecoded = 0;
        sizeRead = 0;
        if (dimension > 0)
        {
            numberOfBytesDecoded = 0;
            for (long i = 0; i < dimension; i++)
            {
                var notOnRealFormat = BitConverter.ToInt64(buffer, numberOfBytesDecoded);
                if (notOnRealFormat > 0)
                {
                    var address = StaticHelper.GetConvertedAddress3(notOnRealFormat);
                    if (AddressIn8BytesIsOk(address))
                    {
                        dataGroupAddresses[sizeRead] = address;
                        sizeRead++;
                    }
                }

                numberOfBytesDecoded += 8;
            }
        }

        NumberOfBytesDecoded += numberOfBytesDecoded;
    }


    /// <summary>
    /// A position passes only when a full 8-byte word fits before the end; with FileLength 1000,
    /// positions 0 to 992 pass.
    /// </summary>
    private bool AddressIn8BytesIsOk(long address)
    {
        return (address >= 0 && FileLength - 8 >= address);
    }


    /// <summary>
    /// Rebuilds DataGroupAddresses from scratch, so each Create call replaces the previous list.
    /// </summary>
    private void StoreData(long dimension, ref byte[] buffer)
    {
        // total size = dimension *8;
        DataGroupAddresses = new List<long>();
        var numberOfBytesDecoded = 0;
        if (dimension > 0)
        {
            numberOfBytesDecoded = 0;
            for (long i = 0; i < dimension; i++)
            {
                var notOnRealFormat = BitConverter.ToInt64(buffer, numberOfBytesDecoded);
                if (notOnRealFormat > 0)
                {
                    var address = StaticHelper.GetConvertedAddress3(notOnRealFormat);
                    if (AddressIn8BytesIsOk(address))
                        DataGroupAddresses.Add(address);
                }

                numberOfBytesDecoded += 8;
            }
        }

        NumberOfBytesDecoded = numberOfBytesDecoded;
    }
}
