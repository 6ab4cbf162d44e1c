using System.Threading;
using MELVENIX.Sesam.SifApi.Core;
using Ident = System.String;



namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// Reads data group records from a sin stream. Type code 4 marks text groups. Type code 5 marks
/// groups whose records may chain to further records through an address stored 8 bytes before each
/// record.
/// </summary>
public static class DataGroupContents
{
    /// <summary>
    /// One scratch buffer per thread, so concurrent chained reads never share it.
    /// </summary>
    private static ThreadLocal<byte[]> _bufferEightBytes =
        new ThreadLocal<byte[]>(() =>
            new byte[8]);

    #region Create Data Group System Addresses
   


    /// <summary>
    /// Retrieve the content of the data group, defined by the index. The position should 
    /// be a pointer to the system addresse in the index tables.
    /// </summary>
    /// <param name="sinFileStream">Sin file stream</param>
    /// <param name="dataGroupTable">Data group table</param>
    /// <param name="position">Position to readfrom</param>
    /// <param name="addChainedData">Retrieve the chained data</param>
    /// <returns>List of all sif data</returns>
    public static List<ISifData> GetAllFromPosition(ref Stream sinFileStream, IDataGroupTable dataGroupTable
        , long position, bool addChainedData = false)
    {
        var sifData = new List<ISifData>();

        // Seeking by position minus the current position from Current lands on the absolute
        // position.
        sinFileStream.Seek(position - sinFileStream.Position, SeekOrigin.Current);

        if (dataGroupTable.DataGroupTypeCode == 4)
        {
            SetTextDataGroupContentsOnName(ref sinFileStream, dataGroupTable.DataGroupName, ref sifData);
        }
        else
        {
            SetDataGroupContentsOnName(ref sinFileStream, dataGroupTable.DataGroupName, ref sifData);

            if (addChainedData)
            {
                if (dataGroupTable.DataGroupTypeCode == 5)
                {
                    // The record start is passed on so that the chain address 8 bytes before it
                    // can be read.
                    GetChainedDataGroupContentsOnName(ref sinFileStream, dataGroupTable.DataGroupName, ref sifData,
                        position);
                }
            }
        }

        return sifData;
    }

    /// <summary>
    /// Retrieve the content of the data group, defined by the list of index. The position should 
    /// be a pointer to the system addresse in the index tables.
    /// </summary>
    /// <param name="sinFileStream">Sin file stream</param>
    /// <param name="dataGroupTable">Data group table</param>
    /// <param name="listOfPositions">List of position to read</param>
    /// <param name="addChainedData">Retrieve the chained data</param>
    /// <returns>List of all sif data</returns>
    public static List<ISifData> GetAllFromListOfPositions(ref Stream sinFileStream, IDataGroupTable dataGroupTable,
        long[] listOfPositions, long sizeToRead, bool addChainedData = false)
    {
        var sifData = new List<ISifData>();

        // Only the first sizeToRead entries are used, and sizeToRead must not exceed the array
        // length.
        for (var i = 0; i < sizeToRead; i++)
        {
            sinFileStream.Seek(listOfPositions[i], SeekOrigin.Begin);

            if (dataGroupTable.DataGroupTypeCode == 4)
            {
                SetTextDataGroupContentsOnName(ref sinFileStream, dataGroupTable.DataGroupName, ref sifData);
            }
            else
            {
                SetDataGroupContentsOnName(ref sinFileStream, dataGroupTable.DataGroupName, ref sifData);
                
                if (addChainedData)
                {
                    if (dataGroupTable.DataGroupTypeCode == 5)
                    {
                        GetChainedDataGroupContentsOnName(ref sinFileStream, dataGroupTable.DataGroupName, ref sifData,
                            listOfPositions[i]);
                    }
                }
            }
        }

        return sifData;
    }

    /// <summary>
    /// Retrieve the content of the data group, defined by the list of index. The position should 
    /// be a pointer to the system addresse in the index tables.
    /// </summary>
    /// <param name="sinFileStream">Sin file stream</param>
    /// <param name="dataGroupTable">Data group table</param>
    /// <param name="listOfPositions">List of position to read</param>
    /// <param name="addChainedData">Retrieve the chained data</param>
    /// <returns>List of all sif data</returns>
    public static List<ISifData> GetAllFromListOfPositions(ref Stream sinFileStream, IDataGroupTable dataGroupTable,
        IEnumerable<long> listOfPositions, bool addChainedData = false)
    {
        var sifData = new List<ISifData>();

        foreach (var position in listOfPositions)
        {
            sinFileStream.Seek(position, SeekOrigin.Begin);

            if (dataGroupTable.DataGroupTypeCode == 4)
            {
                SetTextDataGroupContentsOnName(ref sinFileStream, dataGroupTable.DataGroupName, ref sifData);
            }
            else
            {
                SetDataGroupContentsOnName(ref sinFileStream, dataGroupTable.DataGroupName, ref sifData);
                
                if (addChainedData)
                {
                    if (dataGroupTable.DataGroupTypeCode == 5)
                    {
                        GetChainedDataGroupContentsOnName(ref sinFileStream, dataGroupTable.DataGroupName, ref sifData,
                            position);
                    }
                }
            }
        }

        return sifData;
    }

    public static List<ISifData> GetAll(
        ref Stream sinFileStream
        , IDataGroupTable dataGroupTable
        , ref IDataGroupTableArray dataGroupTableArray)

    {
        var dataGroupTypeCode = dataGroupTable.DataGroupTypeCode;

        var allContents = new List<ISifData>();

        foreach (var nextFilePosition in dataGroupTableArray.DataGroupAddresses)
        {
            sinFileStream.Seek(nextFilePosition, SeekOrigin.Begin);

            if (dataGroupTypeCode == 4)
            {
                SetTextDataGroupContents(ref sinFileStream, ref dataGroupTable, ref allContents);
            }
            else
            {
                SetDataGroupContents(ref sinFileStream, ref dataGroupTable, ref allContents);
                // GetAll always follows type 5 chains, whereas the position-based methods follow
                // them only when addChainedData is set.
                if (dataGroupTypeCode == 5)
                {
                    GetChainedDataGroupContents(ref sinFileStream, ref dataGroupTable, ref allContents,
                        nextFilePosition);
                }
            }
        }

        return allContents;
    }

    private static void GetCodedTextData(ref Stream sinFileStream, ref double[] data, out List<string> textData)
    {
        textData = new List<string>();

        // data[2] and data[3] code lines*100 + characters, so 305 means 3 lines of 5 characters.
        // The first is read only when it codes exactly one line; the second is read for one line
        // or more.
        var nword = (int)data[2];
        if ((nword / 100) == 1)
        {
            ReadCodedTextData(ref sinFileStream, textData, nword);
        }

        var nspos = (int)data[3];
        if ((nspos / 100) > 0)
        {
            ReadCodedTextData(ref sinFileStream, textData, nspos);
        }
    }

    /// <summary>
    /// Read the next address in the file
    /// </summary>
    /// <param name="sinFileStream"></param>
    /// <param name="nextFilePosition"></param>
    /// <param name="buffer"></param>
    /// <returns></returns>
    private static long GetNextAddress(ref Stream sinFileStream, long nextFilePosition, ref byte[] buffer)
    {
        // Seeks absolutely and leaves the stream just after the 8-byte address.
        sinFileStream.Seek(nextFilePosition, SeekOrigin.Begin);
        sinFileStream.Read(buffer, 0, 8);
        var nextAddress = BitConverter.ToInt64(buffer, 0);
        return nextAddress;
    }

    /// <summary>
    /// Retrieve the text strings.
    /// The format is defined by the SIF standard with two forms:
    ///i)   Number of strings of equal length NWORD words (4 bytes) + The strings.
    ///ii)  Number of strings + total length of strings and each string length.
    ///
    /// Each parameters has the format of an integer.
    /// </summary>
    /// <param name="sinFileStream">Sin file stream</param>
    /// <param name="data">floating point data of varible size</param>
    /// <param name="textData">Output text data</param>
    private static void GetTextData(ref Stream sinFileStream, ref double[] data, out List<string> textData)
    {
        textData = new List<string>();

        // Needs the 5-float header, since data[4] holds the character count.
        var nlines = (int)data[3];
        var nchar = (int)data[4];

        // Each line occupies the returned word count times 4 bytes.
        var nword = StaticHelper.GetNwordFromNchar(nchar) * 4;

        FillTheTextData(sinFileStream, textData, nword, nlines, nchar);
    }
    
    /// <summary>
    /// Read the text that is coded within the name (Nword and Nspos). Follow the standard!
    /// This type of text does not have an NLINES and NCHARences defined
    /// </summary>
    /// <param name="sinFileStream">Sin file stream</param>
    /// <param name="textData">Output text data</param>
    /// <param name="codedName">Coded string value</param>
    private static void ReadCodedTextData(ref Stream sinFileStream, List<string> textData, int codedName)
    {
        // Splits the code, so 305 gives 5 characters and 3 lines.
        var nchar = codedName % 100;
        var nlines = codedName / 100;

        var nword = StaticHelper.GetNwordFromNchar(nchar) * 4;

        FillTheTextData(sinFileStream, textData, nword, nlines, nchar);
    }
    
    /// <summary>
    /// Fill the text data
    /// </summary>
    /// <param name="sinFileStream">Sin file stream</param>
    /// <param name="textData">Text data</param>
    /// <param name="lengthOfLines">Length of the lines</param>
    /// <param name="numberOfLines">Number of lines</param>
    /// <param name="numberOfBytes">Number of bytes</param>
    private static void FillTheTextData(Stream sinFileStream, List<string> textData, int lengthOfLines, int numberOfLines, int numberOfBytes)
    {
        // The buffer is reused for every line. Each line consumes lengthOfLines bytes, which must
        // be at least numberOfBytes + 4, or indexing the buffer throws.
        var buffer = new byte[lengthOfLines];
        for (var i = 0; i < numberOfLines; i++)
        {
            // Note that the lengthOfLines can be smaller than the number of Line * sizeof byte, but should
            // never be smaller than the nchar (given from GetNwordFromNchar)
            sinFileStream.Read(buffer, 0, lengthOfLines);

            string textBuffer = string.Empty;

            for (var j = 0; j < numberOfBytes; j++)
            {
                // The first 4 bytes of each line are skipped, and each further byte maps directly
                // to one char.
                textBuffer += ((char)buffer[j+4]).ToString();
            }

            textData.Add(textBuffer);
        }
    }

    private static void GetChainedDataGroupContents(ref Stream sinFileStream, ref IDataGroupTable dataGroupTable
        , ref List<ISifData> allContents, long nextFilePosition)
    {
        GetChainedDataGroupContentsOnName(ref sinFileStream, dataGroupTable.DataGroupName, ref allContents,
            nextFilePosition);
    }

    private static void GetChainedDataGroupContentsOnName(ref Stream sinFileStream, Ident dataGroupName
        , ref List<ISifData> allContents
        , long nextFilePosition)
    {
        var buffer = _bufferEightBytes.Value;

        // The chain pointer sits in the 8 bytes just before the record.
        nextFilePosition -= 8;
        var nextAddress = GetNextAddress(ref sinFileStream, nextFilePosition, ref buffer);

        // The chain ends at a non-positive address. A converted address of 0 or less also ends it,
        // because continue re-tests this condition.
        while (nextAddress > 0)
        {
            // keep only reference 
            nextAddress = StaticHelper.GetConvertedAddress3(nextAddress);


            if (nextAddress <= 0)
            {
                continue;
            }

            nextAddress -= 8;
            nextFilePosition = nextAddress;
            // Reading the next pointer leaves the stream at the start of the linked record, which
            // is read next.
            nextAddress = GetNextAddress(ref sinFileStream, nextFilePosition, ref buffer);
            SetDataGroupContentsOnName(ref sinFileStream, dataGroupName, ref allContents);
        }
    }

    private static double[] GetFloatVector(ref Stream sinFileStream)
    {
        var buffer = new byte[4];

        sinFileStream.Read(buffer, 0, 4);
        var nreal = BitConverter.ToSingle(buffer, 0);
        // The first float is the record length in floats, counting itself. NaN, values below 1 and
        // values beyond the int range are rejected.
        if (float.IsNaN(nreal) || nreal < 1 || nreal > int.MaxValue)
        {
            throw new InvalidDataException("Invalid record length in sin file.");
        }

        var listLength = (int)nreal;
        // The remaining floats must fit in the rest of the stream. Long arithmetic avoids
        // overflow; for example, a length of 10 needs 36 more bytes.
        if ((long)(listLength - 1) * 4 > sinFileStream.Length - sinFileStream.Position)
        {
            throw new InvalidDataException("Record length exceeds the remaining size of the sin file.");
        }

        var floatVector = new double[listLength];

        //To be on the safe side.
        floatVector[0] = nreal;

        // Reading starts at index 1, since element 0 already holds the length.
        ReadFloatVector(ref sinFileStream, 1, listLength, ref floatVector);
        return floatVector;
    }

    private static double[] GetFloatVector(ref Stream sinFileStream, int listLength)
    {
        // There is no length header here; exactly listLength floats are read.
        var floatVector = new double[listLength];

        ReadFloatVector(ref sinFileStream, 0, listLength, ref floatVector);

        return floatVector;
    }

    private static void ReadFloatVector(ref Stream sinFileStream, int start, int listLength,
        ref double[] floatVector)
    {
        // Buffer.BlockCopy reinterprets the bytes as floats in the machine byte order.
        var bufferBlock = new byte[4 * listLength];

        sinFileStream.Read(bufferBlock, 0, 4 * (listLength - start));

        // Faster to load buffer in to union vector, than to call interval func
        var sourceDataArr = new float[listLength - start];
        Buffer.BlockCopy(bufferBlock, 0, sourceDataArr, 0, 4 * (listLength - start));

        // Runtime loop, avoids allocating another array to execute ConvertAll()
        for (var i = start; i < listLength; i++)
        {
            // Convert
            floatVector[i] = sourceDataArr[i - start];
        }
    }

    private static void SetDataGroupContents(ref Stream sinFileStream, ref IDataGroupTable dataGroupTable
        , ref List<ISifData> allContents)
    {
        SetDataGroupContentsOnName(ref sinFileStream, dataGroupTable.DataGroupName, ref allContents);
    }

    private static void SetDataGroupContentsOnName(ref Stream sinFileStream, Ident dataGroupName
        , ref List<ISifData> allContents)
    {
        allContents.Add(SifDataFactory.Create(dataGroupName, GetFloatVector(ref sinFileStream)));
    }

    private static void SetTextDataGroupContents(ref Stream sinFileStream, ref IDataGroupTable dataGroupTable
        , ref List<ISifData> allContents)
    {
        SetTextDataGroupContentsOnName(ref sinFileStream, dataGroupTable.DataGroupName, ref allContents);
    }

    private static void SetTextDataGroupContentsOnName(ref Stream sinFileStream, Ident dataGroupName
        , ref List<ISifData> allContents)
    {
        //1.Attribute Type	Description Length
        //A8	Element name	8
        //2I4 Base address 8
        //nword Floating point length indicators	NWORD + NSPOS	NWORD + NSPOS

        // Lengths first
        // NLINES		Number of strings in table	4
        // NCHAR	Number of characters in each string	4

        // Code first
        // NSPOS	Number of strings in table	4
        // NWORD	Number of characters in each string	4
        // NCHAR	Number of characters in each string if text is split over several strings	4


        var isLengthFirst = CoreDefinitions.IsLengthFirstDataType(dataGroupName);

        // this is a function of the Datagroup type - should be altered when the next Datagroup type 2 is made.
        var index = isLengthFirst == true ? 4 : 5;

        var defValues = SifDataFactory.Create(dataGroupName);

        // Reads the fixed text header: 4 floats for length-first types, 5 otherwise.
        var floatData = GetFloatVector(ref sinFileStream, index);
        
        defValues.SetData(floatData);

        if (isLengthFirst)
        {
            // Length-first types take their text counts from the coded values in data[2] and
            // data[3]. Other types read lines from data[3] and characters from data[4].
            GetCodedTextData(ref sinFileStream, ref floatData, out var textData);
            defValues.TextList = textData;
        }
        else
        {
            GetTextData(ref sinFileStream, ref floatData, out var textData);
            defValues.TextList = textData;
        }

        allContents.Add(defValues);
    }

    #endregion
}
