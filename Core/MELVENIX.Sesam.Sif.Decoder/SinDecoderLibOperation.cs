using System.IO;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
///  This class will control the behaviour of the .SIN file. It will ensure that each card has a length of 80 as well
///  as gives the layout that is required for the SIFTOOL to work.
/// </summary>
public static class SinDecoderLibOperation
{
    /// <summary>
    ///  The size of each block of memory
    /// </summary>
    public const int BlockSize = 1000;

    /// <summary>
    ///  The maximum length of each card in a SIF file
    /// </summary>
    public const int MaxCharacterLength = 72;

    /// <summary>
    ///  The maximum length of each card in a SIF file
    /// </summary>
    public const int MaxCharacterLengthTdData = 64;

    /// <summary>
    /// Total card length is 80, this gives the number of characters that are used for ID number
    /// </summary>
    public const int NumberOfBlanksAtFront = 8;
    /// <summary>
    /// Width in bytes of an integer in the binary model file.
    /// </summary>
    public const int NumberOfBytesForInteger = 4;
    /// <summary>
    /// Td cards encode a text line count and width in one number as count*100+width, so a width
    /// must stay below 100; MaxCharacterLengthTdData caps it at 64.
    /// </summary>
    public const int TdTextCodingFactor = 100;

    /// <summary>
    ///  This gives the caching structure to be used at initialisation. At BackingData, the cache stays at a fixed size
    /// </summary>
    public const string BackingData = "BackingData";

    /// <summary>
    ///  These are the possible options when creating a line to be written out. SifTool means that they should have a space
    ///  between the ID and the data of the card and also at the end of the card. This is the format that has been read from
    ///  the .sif file. The question mark is for clearly seeing any potential char issues writing out a stream. Blank strings
    ///  with no SifTool gives no additional space between ID and value on the card, but have a space at the end of the card.
    ///  MoreThanOneByte is for including a second byte at the start of the line, no matter what this second byte is. The
    ///  default is a space
    /// </summary>
    public enum LineToWriteOption
    {
        /// <summary>
        /// Space between the id and the data, and at the end of the card, as read from the .sif
        /// file.
        /// </summary>
        SifTool,
        /// <summary>
        /// Makes character problems visible in the written stream.
        /// </summary>
        QuestionMark,
        /// <summary>
        /// No extra space between id and value, but a space at the end of the card.
        /// </summary>
        Blank,
        /// <summary>
        /// Puts a second byte at the start of the line, whatever that byte is.
        /// </summary>
        MoreThanOneByte
    }

    /// <summary>
    ///  The current option for writing each line to a new file
    /// </summary>
    public static char GetLegalLineToWriteOption()
    {
        // Always a single space, whatever LineToWriteOption values exist; callers get no other
        // separator from here.
        return ' ';
    }

    /// <summary>
    ///  The name of the file being written out, so that the user can easily see which file has been decoded
    /// </summary>
    public static bool WriteFileNameOntoSinFile => false;

    /// <summary>
    ///  For some SIF files, there can be more than one super element included. By default the latest entry will take over
    ///  If this value is set to true, there will be a consistency check for ensuring that the same SE has not been included
    ///  before playing out the lines
    /// </summary>
    public static bool AllowForMoreThanOneSuperElementAtSinInputFile => false;

    /// <summary>
    ///  By default, the datapool will be assumed to have an order for what the next read line should be. If we are reading
    ///  a SIF file which may have Cards in another order, then this is important to be able to specify.
    /// </summary>
    public static bool UpdatePriorityQueue => false;

    /// <summary>
    ///  If true, there will be information sent for tracking when a line is read and the number of lines read. It will also
    ///  log if a priority queue has been created and how many are waiting to be written out
    /// </summary>
    public static bool WriteLogInformation => true;

    /// <summary>
    ///  In addition to the WriteLogInformation above, this specifies how much information is written. By default this is set
    ///  to false, as it is not relevant to more users, but this is used for more fine grained debugging
    /// </summary>
    public static bool WriteAdditionalLogInformation => false;

    /// <summary>
    ///  The default buffer size of the FileStream reader. 
    /// </summary>
    public static int FileStreamBufferSize => 4096;

    /// <summary>
    ///  The default file mode that should be used for the FileStream. 
    /// </summary>
    public static FileMode FileStreamFileMode => FileMode.CreateNew;

    /// <summary>
    ///  The default file access that should be used for the FileStream. 
    /// </summary>
    public static FileAccess FileStreamFileAccess => FileAccess.ReadWrite;

    /// <summary>
    ///  The default file sharing mode that should be used for the FileStream. 
    /// </summary>
    public static FileShare FileStreamFileShare => FileShare.ReadWrite;
}
