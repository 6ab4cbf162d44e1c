using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// Writes SIF data through SIN writers. There is exactly one superelement with iref 1, and every
/// call writes to it.
/// </summary>
public class SifFileWriterAdapter : ISifDataWriter, System.IDisposable
{
    private const int Iref = 1;
    private ISinWriter _currentSuperElement;
    private bool _isNotClosed;

    /// <summary>
    ///     Dictionary to hold Superelement objects
    /// </summary>
    private readonly SortedDictionary<int, ISinWriter> _listOfSinWriters = new SortedDictionary<int, ISinWriter>();

    /// <summary>
    ///     Construct a SifFileWriterAdapter using SIN
    ///     Use this constructor when a SIF file is requested in return.
    /// </summary>
    public SifFileWriterAdapter(Stream sinStream)
    {
        // The flag makes sure Dispose and DisposeNotClose finalise the writers only once.
        _isNotClosed = true;

        // SIF always has one "super element", iref = 1
        var iRefs = new List<int>();
        iRefs.Add(1);
        foreach (var iRef in iRefs)
        {
            var singleSinToWriter = SinWriterFactory.Create(sinStream: sinStream);
            singleSinToWriter.BuildHeader(superElementReference: iRef);
            _listOfSinWriters.Add(key: iRef, value: singleSinToWriter);
        }

        // With only iref 1 present, this is always that writer.
        _currentSuperElement = _listOfSinWriters.Values.First();
    }

    /// <summary>
    ///     Create a data type table, and define tr. If using a non-indexed type then assumedCount is used instead.
    ///     If using an indexed data type, assumedCount is ignored, it is calculated from tabRef if forgotten.
    ///     tabRef = array of length maximum possible indexing parameters for this data type as indicated by listOfDataTypes
    ///     Example: to write: FORMAT1 1 30 80 60 FORMAT2 1 1 100 200 the arguments are tabRef= {30,80,60} and tabRef= {1,1,100,200}.
    /// </summary>
    public bool CreateTab(string name, long[] tabRef, long assumedCount = 0L)
    {
        var numberOfIndices = CoreDefinitions.GetInfoAboutIndexInfo(name: name);
        // Non-indexed types need a positive assumedCount, because they have no tabRef dimensions
        // to size them from.
        if (numberOfIndices == 0)
        {
            if (assumedCount <= 0)
            {
                throw new InvalidDataException(
                    $"SifFileWriterAdapter.CreateTab: {name}, is a non-indexed data type and an assumed count > 0 must be given");
            }

            _currentSuperElement.AddDataTypeDimension(iref: Iref, name: name.Trim().ToUpperInvariant(),
                count: assumedCount, firstDimension: -1, secndDimension: -1, thirdDimension: -1, true);
            return true;
        }

        // tabRef may be longer than the number of indices, and extra values are ignored. If it is
        // shorter, it is rejected.
        if (numberOfIndices > tabRef.Length)
        {
            throw new InvalidDataException(
                $"SifFileWriterAdapter.CreateTab: {name} is an indexed data type with {numberOfIndices.ToString(provider: CultureInfo.InvariantCulture)} indices, but tabRef.Length = {tabRef.Length.ToString(provider: CultureInfo.InvariantCulture)}.");
        }
        switch (numberOfIndices)
        {
            case 1:
                _currentSuperElement.AddDataTypeDimension(iref: Iref, name: name.Trim().ToUpperInvariant(),
                    count: assumedCount, firstDimension: (int)tabRef[0], secndDimension: -1, thirdDimension: -1, true);
                break;
            case 2:
                _currentSuperElement.AddDataTypeDimension(iref: Iref, name: name.Trim().ToUpperInvariant(),
                    count: assumedCount, firstDimension: (int)tabRef[0], secndDimension: (int)tabRef[1], thirdDimension: -1, true);
                break;
            case 3:
                _currentSuperElement.AddDataTypeDimension(iref: Iref, name: name.Trim().ToUpperInvariant(),
                    count: assumedCount, firstDimension: (int)tabRef[0], secndDimension: (int)tabRef[1], thirdDimension: (int)tabRef[2], true);
                break;
            default:
                throw new InvalidDataException(
                    $"SifFileWriterAdapter.CreateTab: {name} has an invalid number of defined indices. Only 1,2 or 3 indices are supported. ");
        }

        return true;
    }

    /// <summary>
    ///     Gets the tabDimensions the tab reference array.
    ///     If the file does not have the dimensions for the data type an array of length zero is returned
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public long[] GetTabDimensions(string name)
    {
        // Keys are trimmed and uppercased on every call so that lookups match how they were
        // written.
        var modifiedName = name.Trim().ToUpperInvariant();

        // Find the tabDimensions
        var tab = _currentSuperElement.GetDataTypeDimension(iref: Iref, name: modifiedName);

        // Copy its content into a new array
        var trTab = new long[System.Math.Min(val1: CoreDefinitions.GetInfoAboutIndexInfo(name: name), val2: tab.Length)];

        System.Array.Copy(sourceArray: tab, destinationArray: trTab, length: trTab.Length);

        return trTab;
    }
    
    /// <summary>
    //     Write a sifVal to a block of the output file
    //     The data is written to the currentSuperElement (as defined by the superelement header)
    /// </summary>
    /// <param name="name">Data type name</param>
    /// <param name="sifVal">Data to write</param>
    /// <param name="shiftRight">Shift the Data right</param>
    /// <returns>True</returns>
    public bool Write(string name, double[] sifVal, bool shiftRight)
    {
        _currentSuperElement.WriteDataType(iref: Iref, name: name.Trim().ToUpperInvariant(), sifVal: sifVal, shiftRight: shiftRight);
        return true;
    }

    /// <summary>
    //     Write a sifVal to a block of the output file
    //     The data is written to the currentSuperElement (as defined by the superelement header)
    /// </summary>
    /// <param name="name">Data type name</param>
    /// <param name="sifVal">Data to write</param>
    /// <returns>True</returns>
    public bool Write(string name, double[] sifVal)
    {
        return Write(name: name, sifVal: sifVal, shiftRight: false);
    }

    /// <summary>
    ///     Use this method to write a complete double[] to the indexed block,
    ///     i.e. once the indices is set the whole array is transferred for the set of data
    /// </summary>
    public bool WriteData(string name, List<ISifData> listOfData)
    {
        _currentSuperElement.WriteListOfDataTypes(iref: Iref, name: name.Trim().ToUpperInvariant(),
            listOfData: listOfData);
        return true;
    }

    /// <summary>
    ///     Use this method to write a complete double[] to the fixed text block,
    ///     i.e. once the data type index is set the whole array is transferred for the set of data
    ///     Use dataTypeIndex = -1, for record types i.e. data type = "DATE".
    /// </summary>
    public bool WriteText(string name, long dataTypeIndex, List<string> sifText)
    {
        // Basic text types are checked before TD text types. A name that is in neither group
        // throws.
        if (CoreDefinitions.IsSifBasicTextDataType(name: name))
        {
            _currentSuperElement.WriteTextDate(iref: Iref, name: name.Trim().ToUpperInvariant(), dataTypeIndex: dataTypeIndex,
                sifText: sifText);
            return true;
        }

        if (CoreDefinitions.IsSifTdTextDataType(name: name))
        {
            _currentSuperElement.WriteTdText(iref: Iref, name: name.Trim().ToUpperInvariant(), dataTypeIndex: dataTypeIndex, sifText: sifText);
            return true;
        }
        
        throw new System.ApplicationException($".WriteText -- Invoked for data type -- {name.ToString(provider: CultureInfo.InvariantCulture)}");
    }

    /// <summary>
    ///     Write the file as an ascii fileName.
    ///     Dispose of externals.
    ///     Then write SIF format file using the stored model created in the C-# package.
    /// </summary>
    /// <param name="filename">Name of output file.</param>
    /// <returns>True or False, True if success.</returns>
    public bool WriteSifFile(string filename)
    {
        // The headers and tables are finalised first, and the stream is left open for this writer
        // to produce the SIF text. After this, Dispose no longer closes the stream.
        DisposeNotClose();
        return _currentSuperElement.WriteSifFile(iref: Iref, filename: filename);
    }

    /// <summary>
    ///     Writes the sifdata as an ascii fileName.
    /// </summary>
    /// <param name="sifDataReader">ISifDataReader</param>
    /// <param name="filename">Name of output file.</param>
    /// <param name="blockSize"></param>
    /// <returns>True or False, True if success.</returns>
    public bool WriteSifFile(ISifDataReader sifDataReader, string filename, int blockSize = 10000)
    {
        // This overload does not use this instance's writers. It converts from the reader in
        // blocks of blockSize.
        return SinWriter.WriteSifFile(sifDataReader: sifDataReader, filename: filename, blockSize: blockSize);
    }

    /// <summary>
    ///     Write and DISPOSE THE FILE
    /// </summary>
    public void Close()
    {
        Dispose();
    }

    /// <summary>
    ///     Writes the DATE record, MUST be written after opening the file.
    /// </summary>
    /// <param name="programName">The program name.</param>
    /// <param name="programVersion">The program version.</param>
    /// <param name="programReleaseDate">The program release date.</param>
    public bool WriteDate(string programName, string programVersion, string programReleaseDate)
    {
        const string dataTypeStringDate = "DATE";
        // The information field is fixed width: the version padded to 9 characters followed by the
        // release date padded to 11.
        var dateText = new Date(program: programName.Trim(),
            version: programVersion.Trim().PadRight(9) +
                                programReleaseDate.Trim().PadRight(11));
        var resultOfWriting = WriteText(name: dataTypeStringDate, dataTypeIndex: -1,
            sifText: dateText.Strings.ToList());
        return resultOfWriting;
    }

    /// <summary>
    ///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
        // Dispose of externals.
        // Close SF file
        lock (this)
        {
            if (_isNotClosed)
            {
                _isNotClosed = false;
                foreach (var keyValue in _listOfSinWriters)
                {
                    // The order matters. The group tables are ended before the pointer table and
                    // header are written, so the header reflects the final layout, and only then
                    // is the stream closed.
                    keyValue.Value.WriteDataGroupTables(); // end all dataGroupTables
                    keyValue.Value.WritePointerTable(); // update file header
                    keyValue.Value.WriteHeader(); // update file header
                    keyValue.Value.Close(); // update file header
                    keyValue.Value.FileStream.Close(); // finalize and close file header
                }
            }
        }
    }


    /// <summary>
    ///     Don't close anything (all is closed using WriteSifFile)
    /// </summary>
    public void DisposeNotClose()
    {
        // Dispose of externals.
        // Close SF file
        lock (this)
        {
            if (_isNotClosed)
            {
                _isNotClosed = false;
                foreach (var keyValue in _listOfSinWriters)
                {
                    keyValue.Value.WriteDataGroupTables(); // end all dataGroupTables
                    keyValue.Value.WritePointerTable(); // update file header
                    keyValue.Value.WriteHeader(); // update file header
                }
            }
        }
    }
}
