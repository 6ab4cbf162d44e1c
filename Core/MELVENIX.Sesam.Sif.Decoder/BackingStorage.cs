using System.Globalization;

using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// Class for the "bak" file containing extra backing data for data groups with variable data size
/// </summary>
public class BackingStorage : IBackingStorage, IDisposable
{
    /// <summary>List of numbers of sets (including the set) from a certain position to its end position</summary>
    private readonly List<long> _listOfNumberOfSetsLeft = [];
    
    /// <summary>List of positions to the previous set for this data group (-1 if first set)</summary>
    private readonly List<long> _listOfPositionToPreviousSet = [];
    
    /// <summary>List of data</summary>
    private readonly List<double[]> _listOfData = [];

    /// <summary>The file stream to the backing file containing extra data</summary>
    private readonly Stream _backingStorageStream;
    
    /// <summary>FileWriter version of _backingStorageStream</summary>
    private readonly BinaryWriter _binaryBackingStorageWriter;

    /// <summary>FileReader version of _backingStorageStream</summary>
    private readonly BinaryReader _binaryBackingStorageReader;

    /// <summary>Next position in the backing file</summary>
    public long NextPosition { get; private set; }

    /// <summary>
    /// Last position for the written content on disk.
    /// </summary>
    /// <remarks>
    /// There is a need to store this variable separately.
    /// There are two situations when we need the value of it.
    /// First when the position is wanted to be writable.
    /// Second when the content is flushed form cache to the disk.
    /// This variable is used to decide if _backingStorageStream is to be updated or not.
    /// (Performance)
    /// </remarks>
    private long NextPositionAtBackingStorage { get; set; }

    /// <summary>Maximum number of sets in buffer</summary>
    private int MaxNumberOfSetsInBuffer { get; }

    /// <summary>Is it open, or has it been closed?</summary>
    private bool _isNotClosed;

    /// <summary>Constructor</summary>
    /// <param name="fileNameBackingStorage">File name for backing storage file</param>
    /// <param name="maxNumberOfSetsInBuffer">Maximum number of sets in buffer</param>
    public BackingStorage(string fileNameBackingStorage, int maxNumberOfSetsInBuffer, bool dontDeleteScratchFiles = false)
    {
        _isNotClosed = true;
        
        var fileInfo = new FileInfo(fileNameBackingStorage);
        FileHelper.FileCleanUp(fileInfo);

        _backingStorageStream = dontDeleteScratchFiles
            ? new FileStream(fileInfo.FullName, SinDecoderLibOperation.FileStreamFileMode,
                SinDecoderLibOperation.FileStreamFileAccess, SinDecoderLibOperation.FileStreamFileShare,
                SinDecoderLibOperation.FileStreamBufferSize)
            : new FileStream(fileInfo.FullName, SinDecoderLibOperation.FileStreamFileMode,
                SinDecoderLibOperation.FileStreamFileAccess, SinDecoderLibOperation.FileStreamFileShare,
                SinDecoderLibOperation.FileStreamBufferSize, FileOptions.DeleteOnClose);

        _binaryBackingStorageWriter = new BinaryWriter(_backingStorageStream); // for writing to file
        _binaryBackingStorageReader = new BinaryReader(_backingStorageStream); // for reading from file
        MaxNumberOfSetsInBuffer = maxNumberOfSetsInBuffer;
        NextPosition = _backingStorageStream.Position;
        NextPositionAtBackingStorage = NextPosition;
    }

    /// <summary>Write the rest of the buffer to the file</summary>
    public void FlushBuffer()
    {
        // An empty buffer writes nothing and leaves the stream position untouched.
        if (_listOfData.Count > 0)
        {
            // Reads move the shared stream, so writing must first return to the end of the written
            // content.
            if (NextPositionAtBackingStorage != _backingStorageStream.Position)
            {
                _backingStorageStream.Seek(NextPositionAtBackingStorage, SeekOrigin.Begin);
            }

            // Calculate needed size of byte array
            var size = 0;
            foreach (var set in _listOfData)
            {
                // Each set gets a 16-byte prefix holding numberOfSetsLeft and
                // positionToPreviousSet as two longs, followed by its doubles.
                size += 16;
                // for every set include an extra double containing the length of this set
                size += 8 * (set.Length);
            }

            // convert set to byte array to be able to speed up the operation; 
            // done to avoid using the slow BinaryReader or FileStream in this operation
            var tempListOfData = new byte[size];
            var tempDataArray = new long[2];
            var i = 0;
            size = 0;
            foreach (var set in _listOfData)
            {
                // copy double information to a temporary byte array
                tempDataArray[0] = _listOfNumberOfSetsLeft[i];
                tempDataArray[1] = _listOfPositionToPreviousSet[i];
                Buffer.BlockCopy(tempDataArray, 0, tempListOfData, size, 16);
                size += 16;
                // copy all the data in the array of doubles to the position after the extra space (16 is the length of the extra space)
                Buffer.BlockCopy(set, 0, tempListOfData, size, 8 * set.Length);
                size += 8 * set.Length;
                i++;
            }

            // write all data at the same time
            _backingStorageStream.Write(tempListOfData, 0, tempListOfData.Length);

            _listOfNumberOfSetsLeft.Clear();
            _listOfPositionToPreviousSet.Clear();
            _listOfData.Clear();

            // Recorded so the next flush can tell whether a read has moved the stream away from
            // the write point.
            NextPositionAtBackingStorage = _backingStorageStream.Position;
        }
    }

    /// <summary>
    /// Close function
    /// </summary>
    public void Close()
    {
        Dispose();
    }

    /// <summary>
    /// Get all the data from position "position" to the end of the position chain
    /// </summary>
    /// <param name="dataGroupTable">The data group table that keeps track of all the contents</param>
    /// <param name="position">The position to start the reading from</param>
    /// <param name="addChainedData">True to add all data on this chain. False to only get one element.</param>
    /// <returns></returns>
    /// <exception cref="NotImplementedException">This function can only be used in SIN files</exception>
    public List<ISifData> GetDataOnPosition(IDataGroupTable dataGroupTable, long position, bool addChainedData)
    {
        throw new NotImplementedException("BackingStorage.GetDataOnPosition -- For SIN files.");
    }

    /// <summary>Get all the data from the position "position", and then go to the end of the position list, using "sizeToRead" as the step size</summary>
    /// <param name="dataGroupTable">The data group table that keeps track of all the contents</param>
    /// <param name="positions">List of start positions</param>
    /// <param name="sizeToRead">Size of one start data set</param>
    /// <param name="addChainedData">True to add all data on this chain. False to only get one element.</param>
    /// <returns></returns>
    /// <exception cref="NotImplementedException">This function can only be used in SIN files</exception>
    public List<ISifData> GetDataListOfPositions(IDataGroupTable dataGroupTable,
        long[] positions, long sizeToRead, bool addChainedData)
    {
        throw new NotImplementedException("BackingStorage.GetDataOnPosition -- For SIN files.");
    }
    
    /// <summary>Get all the data from the position in "positions" to the end of the position chain. It is assumed that each element of 
    /// the positions list contains a unique position.</summary>
    /// <param name="dataGroupTable">The data group table that keeps track of all the contents</param>
    /// <param name="positions">List of start positions</param>
    /// <param name="addChainedData">True to add all data on this chain. False to only get one element.</param>
    /// <returns></returns>
    /// <exception cref="NotImplementedException">This function can only be used in SIN files</exception>
    public List<ISifData> GetDataListOfPositions(IDataGroupTable dataGroupTable, List<long> positions, 
        bool addChainedData)
    {
        throw new NotImplementedException("BackingStorage.GetDataListOfPositions -- For SIN files.");
    }

    /// <summary>
    /// Add data, will flush the data to file if buffer is full
    /// </summary>
    /// <param name="data">The data to add</param>
    /// <param name="numberOfSetsLeft">Number of sets left from here to the data end</param>
    /// <param name="positionToPreviousSet">Position to the previous set</param>
    public void AddData(double[] data, long numberOfSetsLeft, long positionToPreviousSet)
    {
        _listOfData.Add(data);
        _listOfNumberOfSetsLeft.Add(numberOfSetsLeft);
        _listOfPositionToPreviousSet.Add(positionToPreviousSet);

        // Counts 16 prefix bytes plus 8 per double, matching FlushBuffer. Example: 5 doubles give
        // (5+2)*8 = 56 bytes, an 8-byte overcount against FlushBuffer's 16 + 40 = 56 only if data
        // holds its length already, which it does.
        NextPosition += (data.Length + 2) * 8; // add for the length and for numberOfSetsLeft, and 8 for every double

        if (_listOfData.Count >= MaxNumberOfSetsInBuffer)
        {
            FlushBuffer();
        }
    }

    /// <summary>
    /// Get a double data vector
    /// </summary>
    /// <param name="position">Position at start of the datavector wanted</param>
    /// <param name="numberOfSetsLeft">Number of sets left</param>
    /// <param name="positionToPreviousSet">Position to the previous set in backing data file</param>
    /// <returns></returns>
    public double[] GetData(long position, out long numberOfSetsLeft, out long positionToPreviousSet)
    {
        _backingStorageStream.Seek(position, SeekOrigin.Begin);
        
        numberOfSetsLeft = _binaryBackingStorageReader.ReadInt64();
        positionToPreviousSet = _binaryBackingStorageReader.ReadInt64();
        // The third word is the set length stored as a double, and it counts itself, so size-1
        // doubles follow.
        var size = Convert.ToInt64(_binaryBackingStorageReader.ReadDouble());
        var data = new double[size];
        // Slot 0 keeps the length, mirroring the layout on disk; ReadDoubleVector fills from index
        // 1.
        data[0] = size;
        long idx = 1;
        ReadDoubleVector(ref idx, size, data);
        return data;
    }

    /// <summary>
    /// Get a double data from the given position. This function is used only when the data group is not struct type.
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public double[] GetDataNonStruct(long position)
    {
        var completeData = new double[0];
        var nextPosition = position;

        var first = true;
        long j = 0;
        // Sets are chained through the second word; -1 ends the chain.
        while (nextPosition > -1)
        {
            if (nextPosition != _backingStorageStream.Position)
            {
                _backingStorageStream.Seek(nextPosition, SeekOrigin.Begin);
            }

            var numberOfSetsLeft = _binaryBackingStorageReader.ReadInt64();
            nextPosition = _binaryBackingStorageReader.ReadInt64();
            var size = Convert.ToInt64(_binaryBackingStorageReader.ReadDouble());
            if (first)
            {
                first = false;
                // The first set's count of remaining sets plus itself gives the number of sets;
                // the buffer is sized assuming every set has the first set's size.
                var actualSetSize = numberOfSetsLeft + 1; // to not have to conduct -12345.4321 + 0 etc.
                completeData = new double[actualSetSize * size + 1];
                // Index 0 holds the set count, then each set is stored as its length followed by
                // its values.
                completeData[j++] = actualSetSize;
            }
            else
            {
                // A later, longer set grows the array to fit; a shorter one leaves unused trailing
                // zeros.
                if (j + size > completeData.Length)
                {
                    System.Array.Resize(ref completeData, (int)(j + size));
                }
            }

            completeData[j++] = size;

            ReadDoubleVector(ref j, size, completeData);
        }

        return completeData;
    }

    /// <summary>Get data on position</summary>
    /// <param name="name">Name of the group</param>
    /// <param name="position">Position of the start of the data set to read</param>
    /// <param name="addChainedData">Add chained data to list</param>
    /// <returns>List of data sets</returns>
    public List<ISifData> GetDataOnPosition(string name, long position, bool addChainedData)
    {
        // Code below is for reading from backing data file and Create structs from this
        var completeData = new List<ISifData>();
        var nextPosition = position;
        
        while (nextPosition > -1)
        {
            // skip seek if already in position, optimization:
            if (nextPosition != _backingStorageStream.Position)
            {
                _backingStorageStream.Seek(nextPosition, SeekOrigin.Begin);
            }

            // Reads the 16-byte prefix and the length word together; the first word (sets left) is
            // not used here.
            var b = _binaryBackingStorageReader.ReadBytes(8 * 3);
            nextPosition = BitConverter.ToInt64(b, 8); // flot til long
            
            // Get size of data from file
            var size = (long)BitConverter.ToDouble(b, 16);
            var data = new double[size];
            data[0] = size;
            long idx = 1;
            ReadDoubleVector(ref idx, size, data);
            completeData.Add(SifDataFactory.Create(name, data));
            if (!addChainedData)
            {
                break;
            }
        }
        return completeData;
    }

    public (ISifData?, long) GetDataOnPositionAndPositionOfChainedData(string name, long position)
    {
        if (position > -1)
        {
            var nextPosition = position;
            // A relative seek from the current position reaches the same absolute offset as
            // seeking from the beginning.
            _backingStorageStream.Seek(nextPosition - _backingStorageStream.Position, SeekOrigin.Current);

            var b = _binaryBackingStorageReader.ReadBytes(8 * 3);
            nextPosition = BitConverter.ToInt64(b, 8); // flot til long
            
            // Get size of data from file
            var size = (long)BitConverter.ToDouble(b, 16);
            var data = new double[size];
            data[0] = size;
            long idx = 1;
            ReadDoubleVector(ref idx, size, data);
            var p = SifDataFactory.Create(name, data);
        
            return (p, nextPosition);
        }

        // A negative position means no data; the -1 returned also ends any chain the caller
        // follows.
        return (null, -1);
    }

    public List<ISifData> GetDataListOfPositions(string name, List<long> positions, bool addChainedData)
    {
        var list = new List<ISifData>();

        foreach (var p in positions)
        {
            list.AddRange(GetDataOnPosition(name, p, addChainedData));
        }
        
        return list;
    }

    public long GetNumberOfSetsLeft(long positionToPreviousSet)
    {
        _backingStorageStream.Seek(positionToPreviousSet, SeekOrigin.Begin);
        return _binaryBackingStorageReader.ReadInt64();
    }

    private void ReadDoubleVector(ref long idx, long lengthOfThisSet, double[] listOfData)
    {
        // Reads size-1 doubles, since the length word was already consumed; a size of 1 reads
        // nothing.
        var loadedData = _binaryBackingStorageReader.ReadBytes((int)(lengthOfThisSet - 1) * 8);
        // skip first element (=length)
        Buffer.BlockCopy(loadedData, 0, listOfData, (int)idx * 8, loadedData.Length);
        idx += (lengthOfThisSet - 1);
    }

    public void Dispose()
    {
        // Dispose may be called from Close and from using blocks; the flag makes the second call
        // do nothing.
        lock (this)
        {
            if (_isNotClosed)
            {
                _isNotClosed = false; // to avoid calling this function several times
                // The stream is disposed before the writer and reader that wrap it; both share
                // this one stream.
                _backingStorageStream?.Dispose();
                _binaryBackingStorageWriter?.Dispose();
                _binaryBackingStorageReader?.Dispose();
            }
        }
    }
}

public static class BackingStorageFactory
{
    /// <summary>Create the backing storage for the decoder (GetData - for .sif/.siu files)</summary>
    /// <param name="fileNameBackingStorage">File name of the backing storage file</param>
    /// <param name="maxNumberOfSetsInBuffer">Max number of data sets in buffer</param>
    public static IBackingStorage Create(string fileNameBackingStorage, int maxNumberOfSetsInBuffer)
    {
        return new BackingStorage(fileNameBackingStorage, maxNumberOfSetsInBuffer);
    }

    /// <summary>Create the backing storage for a sin file decoder (GetData - for .sin files)</summary>
    public static IBackingStorage CreateSin(Stream stream)
    {
        return new BackingStorageSin(stream);
    }
}

public static class BucketFileStaticMethods
{
    /// <summary>Standard name for bucket files for MODEL, ELEMENT_DATA and the like</summary>
    private const string Type1 = "_bucket";
    private const string Type1Sin = "_sin_bucket";
    
    /// <summary>Standard name for files for NODE_DISPLACEMENT and the like</summary>
    private const string Type2 = "_model";

    /// <summary>Standard name for Container files</summary>
    private const string Type3 = "_container";

    /// <summary>Standard extension for temparary execution files</summary>
    private const string Ext = ".srs";
    
    /// <summary>Unique file name for Container files.</summary>
    public static string GetUniqueFileNameForContainerFiles(string path, string name, int number)
    {
        return GetFileName(path, name, number, Type3);
    }
    
    /// <summary>Unique file name for bucket storage</summary>
    public static string GetUniqueFileNameForBucketFiles(string path, string name, int number)
    {
        return GetFileName(path, name, number, Type1);
    }
    
    
    /// <summary>Unique file name for bucket storage</summary>
    public static string GetUniqueFileNameForSinBucketFiles(string path, string name, int number)
    {
        return GetFileName(path, name, number, Type1Sin);
    }

    /// <summary>Unique file name for backing storage, used by the model</summary>
    public static string GetUniqueFileNameForBackingStorageFiles(string path, string name, int number)
    {
        return GetFileName(path, name, number, Type2);
    }
    
    /// <summary>Static file name functions to create a file name</summary>
    private static string GetFileName(string path, string name, int number, string type)
    {
        // create for files, always one common directory if it does not exists
        var pathName = System.IO.Path.Combine(path, "BackingData");
        if (!Directory.Exists(pathName))
        { 
            Directory.CreateDirectory(pathName);
        }
        
        // concatenate names to create an unique name
        var fileName = System.IO.Path.Combine(pathName, name.Trim().ToUpperInvariant() + type
            + GetFileNameNumberString(number) + System.IO.Path.GetRandomFileName() + Ext); 
        
        // try again if chance to not find a new unique name
        while (File.Exists(fileName)) // try to make a new random file name if there are random number of old files left here
        {
            fileName = System.IO.Path.Combine(pathName, name.Trim().ToUpperInvariant() + type
                + GetFileNameNumberString(number) + System.IO.Path.GetRandomFileName() + Ext); 
        }

        return fileName;
    }

    /// <summary>For file name - number to add</summary>
    private static string GetFileNameNumberString(int number)
    {
        return number.ToString(CultureInfo.InvariantCulture).Trim();
    }
    
}
