namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Note: values in paranthesis are defined in the programming language sample for SIN-data
/// </summary>
public static class Constants
{
    /// <summary>
    /// The decimal and binary size units differ: 1,000,000 bytes versus 1,048,576 bytes.
    /// </summary>
    public const long Megabyte = 1000000;       // MB
    public const long Mebibyte = 1048576;       // MiB

    /// <summary>
    /// UserData.sifdef file: Notice that the file name is case sensitive.
    /// </summary>
    public const string UserDataSifDef = "UserData.sifdef";
    public const string BeginDataTypes = "BEG:DATATYPES";
    public const string EndDataTypes = "END:DATATYPES";
    public const string CommentDataTypes = "#";
    /// <summary>
    /// Taken from NOSMAD_loese
    /// </summary>
    public const int NotALegalIndex = -1;           // -I (NOT_A_LEGAL_INDEX)
    /// <summary>
    /// A remaining-set count of 0 marks the last set of a chained card.
    /// </summary>
    public const long NoMoreDataSets = 0;           // NDS (end-of-card position)
    /// <summary>
    /// An address of -1 ends a bucket's chain of positions. AddressNotFound uses the same value, so
    /// the two cannot be told apart by value.
    /// </summary>
    public const long NoMorePositions = -1;         // end-of-bucket address
    public const long AddressNotFound = -1;
    public const long ZeroAddress = 0;

    public const int Zero = 0;                      // 0 (ZERO)
    public const int Count = 1;                     // 1 (COUNT)
    public const int FourCount = 4;
    public const long Long0008 = 8;                 // 8 (8)
    public const int Int2051 = 2051;                // 2051..
    public const int Int0008 = 8;                   // 8 (8)
    public const long LongFive = 5;                 // 5 (5)
    public const long LongFour = 4;                 // 4 (4)
    public const long LongTwo = 2;
    public const long LongOne = 1;                  // 1 (1)

    /// <summary>
    /// Header names are padded with spaces to eight characters. Comparisons must keep the trailing
    /// spaces.
    /// </summary>
    public const string NameIend = "IEND    ";
    public const string NameAllocate = "ALLOCATE";
    public const string NameFileName = "FILENAME";
    public const string NameExtend = "EXTEND  ";
    public const string NameIext = "IEXT    ";
    public const string NameNorsam = "NORSAM  ";
    public const string NamePtab = "PTAB    ";
    public const string NameResults = "RESULTS ";
    public const string NameScratch = "SCRATCH ";

    /// <summary>
    /// sin.vdef FILE_ORDERING -  KEY (number) start index 0
    /// key = 0 -- always; file_ordering = 0 -- size; file_ordering = 1 -- random; file_ordering = 2 -- blocked
    /// Offset for use in C# programming
    /// </summary>
    public const int Offset = 0;                    // Needed in C# to index correctly
    /// <summary>
    /// The number of 2-byte units per SIU or SIF word.
    /// </summary>
    public const int NSPI = 2;                      // Byte size of REAL * 2  per SIU/SIF word
}
