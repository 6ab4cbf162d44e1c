namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// This class holds format settings for a data type; the default constructor sets only the name,
/// leaving the indices null and the flags false.
/// </summary>
public class DataTypeInfo
{
    public DataTypeInfo(
        string name,
        bool isLengthFirst,
        int[] indexToIndexInfo,
        int numberOfIndices,
        bool isReversedIndexSetOrder,
        bool isSifTdTextDataType)
    {
        Name = name;
        IsLengthFirst = isLengthFirst;
        IndexToIndexInfo = indexToIndexInfo;
        NumberOfIndices = numberOfIndices;
        IsReversedIndexSetOrder = isReversedIndexSetOrder;
        IsSifTdTextDataType = isSifTdTextDataType;
    }

    /// <summary>
    /// This overload leaves IndexToIndexInfo null and NumberOfIndices at 0.
    /// </summary>
    public DataTypeInfo(
        string name,
        bool isLengthFirst,
        bool isSifDataType,
        bool isSifTdTextDataType)
    {
        Name = name;
        IsLengthFirst = isLengthFirst;
        IsSifTdTextDataType = isSifTdTextDataType;
        IsSifDataType = isSifDataType;
    }

    /// <summary>
    /// The name marks a lookup miss, and every other member keeps its default value.
    /// </summary>
    public DataTypeInfo()
    {
        Name = "DOESNOTEXIST";
    }

    public string Name { get; }

    /// <summary>Determines the JSON-format, how the method-entries are formatted: whether Length comes before the data-data, default is after. </summary>
    public bool IsLengthFirst { get; }

    /// <summary>
    /// This may be null, depending on which constructor was used.
    /// </summary>
    public int[] IndexToIndexInfo { get; }

    /// <summary>This is the number of indices needed to write out a three dimensional array in a table-format.
    /// <p>If we have only SIF, it is one, if it is displayed as a list with length fields it is two <br/>
    /// And if we use an internal array-start index <biggest> it is three.
    /// </p>
    /// </summary>
    public int NumberOfIndices { get; }

    /// <summary>Determines the JSON-format, how the method-entries are formatted a tensor: whether xyz comes before "element"-index, default is after. </summary>
    public bool IsReversedIndexSetOrder { get; }

    public bool IsSifTdTextDataType { get; }

    /// <summary>
    /// Only the four-argument constructor sets this; the six-argument one leaves it false.
    /// </summary>
    public bool IsSifDataType { get; }
}
