using System;

using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// Class for reading (sin) containing extra backing data for data groups with variable data size
/// </summary>
public class BackingStorageSin : IBackingStorage, IDisposable
{
    /// <summary>The file stream to the backing file containing extra data</summary>
    private Stream? _backingStorageStream;

    /// <summary>Is it open, or has it been closed?</summary>
    private bool _isNotClosed;
    
    /// <summary>Constructor</summary>
    /// <param name="sinBackingStorage">File Memory stream read from the big stream</param>
    public BackingStorageSin(Stream sinBackingStorage)
    {
        // This class only reads; every writing member throws, and the given stream becomes owned
        // and is disposed with it.
        _isNotClosed = true;
        NextPosition = 0;
        lock (this)
        {
            _backingStorageStream = sinBackingStorage;
        }
    }

    /// <summary>Write the rest of the buffer to the file</summary>
    public void FlushBuffer()
    {
        throw new NotImplementedException("BackingStorageSin.FlushBuffer -- For SIF/SIU files.");
    }

    /// <summary>
    /// Close function
    /// </summary>
    public void Close()
    {
        Dispose();
    }
    
    /// <summary>Get data on position</summary>
    /// <param name="name">Name of the group</param>
    /// <param name="position">Position of the start of the data set to read</param>
    /// <param name="addChainedData">Add chained data to list</param>
    /// <returns>List of data sets</returns>
    public List<ISifData> GetDataOnPosition(string name, long position, bool addChainedData)
    {
        throw new NotImplementedException("BackingStorageSin.GetDataOnPosition -- For SIF/SIU files.");
    }

    /// <summary>Get data for positions</summary>
    /// <param name="name">Name of the group</param>
    /// <param name="positions">Positions of the start of the data set to read</param>
    /// <param name="addChainedData">Add chained data to list</param>
    /// <returns>List of data sets</returns>
    public List<ISifData> GetDataListOfPositions(string name, List<long> positions, bool addChainedData)
    {
        throw new NotImplementedException("BackingStorageSin.GetDataListOfPositions -- For SIF/SIU files.");
    }
    
    /// <summary>
    /// Get all the data from position "position"
    /// </summary>
    /// <param name="dataGroupTable">The data group table that keeps track of all the contents</param>
    /// <param name="position">The position to start the reading from</param>
    /// <param name="addChainedData">True to add all data on this chain. False to only get one element.</param>
    /// <returns></returns>
    public List<ISifData> GetDataOnPosition(IDataGroupTable dataGroupTable, long position, bool addChainedData)
    {
        // Readers share one stream whose position is moved by each read, so calls are serialized
        // on this instance.
        lock (this)
        {
            // The stream is passed by reference so the helper may replace it.
            return DataGroupContents.GetAllFromPosition(ref _backingStorageStream, dataGroupTable, position, addChainedData);
        }
    }

    /// <summary>
    /// Get all data from the position "position", and then go to the end of the position list, using "sizeToRead" as the step size
    /// </summary>
    /// <param name="dataGroupTable">The data group table that keeps track of all the contents</param>
    /// <param name="positions">List of start positions</param>
    /// <param name="sizeToRead">Size of one start data set</param>
    /// <param name="addChainedData">True to add all data on this chain. False to only get one element.</param>
    /// <returns></returns>
    public List<ISifData> GetDataListOfPositions(IDataGroupTable dataGroupTable,
        long[] positions, long sizeToRead, bool addChainedData)
    {
        lock (this)
        {
            return DataGroupContents.GetAllFromListOfPositions(ref _backingStorageStream, dataGroupTable, positions,
                sizeToRead, addChainedData);
        }
    }

    /// <summary>
    /// Get all the data from the position in "positions" to the end of the position chain. It is assumed that each element of 
    /// the positions list contains a unique position.
    /// </summary>
    /// <param name="dataGroupTable">The data group table that keeps track of all the contents</param>
    /// <param name="positions">List of start positions</param>
    /// <param name="addChainedData">True to add all data on this chain. False to only get one element.</param>
    /// <returns></returns>
    public List<ISifData> GetDataListOfPositions(IDataGroupTable dataGroupTable,
        List<long> positions, bool addChainedData)
    {
        lock (this)
        {
            return DataGroupContents.GetAllFromListOfPositions(ref _backingStorageStream, dataGroupTable, positions, 
                addChainedData);
        }
    }

    /// <summary>
    /// Get a double data vector
    /// </summary>
    /// <param name="position">Position at start of the datavector wanted</param>
    /// <returns>double array</returns>
    public double[] GetDataNonStruct(long position)
    {
        throw new NotImplementedException("BackingStorageSin.GetDataNonStruct -- For SIF/SIU files.");
    }

    public long GetNumberOfSetsLeft(long positionToPreviousSet)
    {
        throw new NotImplementedException("BackingStorageSin.GetNumberOfSetsLeft -- For SIF/SIU files.");
    }

    public void AddData(double[] data, long numberOfSetsLeft, long positionToPreviousSet)
    {
        throw new NotImplementedException("BackingStorageSin.AddData -- For SIF/SIU files.");
    }

    /// <summary>
    /// Get a double data vector
    /// </summary>
    /// <param name="position">Position at start of the datavector wanted</param>
    /// <param name="numberOfSetsLeft">Number of sets left</param>
    /// <param name="positionToPreviousSet">Position to the previous seit in backing data file</param>
    /// <returns>double array</returns>
    public double[] GetData(long position, out long numberOfSetsLeft, out long positionToPreviousSet)
    {
        throw new NotImplementedException("BackingStorageSin.GetData -- For SIF/SIU files.");
    }
    
    /// <summary>
    /// Always 0, since nothing is ever appended to a SIN backing store.
    /// </summary>
    public long NextPosition { get; }

    public void Dispose()
    {
        lock (this)
        {
            if (_isNotClosed)
            {
                _isNotClosed = false; // to avoid calling this function several times
                _backingStorageStream?.Dispose();
            }
        }
    }

    /// <summary>
    /// This reader does not support chained single-set reads and always throws.
    /// </summary>
    public (ISifData?, long) GetDataOnPositionAndPositionOfChainedData(string name, long position)
    {
        throw new NotImplementedException();
    }
}
