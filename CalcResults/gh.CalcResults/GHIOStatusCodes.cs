namespace gh.CalcResults
{
    /// <summary>
    /// enumeration to mirror the error codes in the C++ DLL file gh::CRCoreLib::CRIO::CRIOStatusCodes
    /// </summary>
    /// <remarks>
    /// The enum values other than UNSPECIFIED_ERROR and STATUS_OK start above MIN_IO_STATUS_CODE to avoid being equal to those in gh::CRCoreLib::CalcResultsAccess::CalcResultsStatusCodes.
    /// </remarks>
    public enum GHIOStatusCodes : int
    {
        /// <summary>
        /// The two shared values, -1 and 0, match CalcResultsStatusCodes, so success and
        /// unspecified failure compare equal across both enums.
        /// </summary>
        UNSPECIFIED_ERROR = -1,
        STATUS_OK = 0,
        /// <summary>
        /// 4999 acts as a floor and is not itself an error; FILE_DOES_NOT_EXIST follows implicitly
        /// as 5000.
        /// </summary>
        MIN_IO_STATUS_CODE = 4999,
        /// <summary>
        /// Implicitly 5000, and each later code counts up from here in declaration order.
        /// </summary>
        FILE_DOES_NOT_EXIST,
        IO_OPERATION_UNSUPPORTED,
        FILENAME_INVALID,
        INPUT_BUFFER_EMPTY,
        DATA_FILE_COULD_NOT_BE_OPENED,
        DATA_FILE_LENGTH_NOT_EQUAL_TO_NUMBER_OF_BYTES_READ,
        STREAM_CLOSED,
        OPEN_STREAM_BEFORE_ENQUIRING_LENGTH,
        OPEN_STREAM_BEFORE_ENQUIRING_EMPTY,
        STREAM_ERROR_FLAG_SET,
        READ_REQUEST_PAST_EOF,
        READ_FAILED,
        OFFSET_INVALID,
        FAILED_TO_CREATE_ARRAY_FROM_RAW_INPUT_BUFFER,
        BINARY_READ_RETURNS_SINGLE_VALUE,
        FAILED_TO_CHECK_ASCII_UNIFORMITY,
        LABEL_TO_READ_EMPTY,
        STRING_TO_POPULATE_FROM_IS_EMPTY,
        VECTOR_TO_POPULATE_FROM_IS_EMPTY,
        START_INDEX_OF_CONTAINER_TO_POPULATE_INVALID,
        LABEL_NOT_FOUND,
        LABEL_NOT_FOUND_ON_CURRENT_LINE,
        FAILED_TO_DETERMINE_FIRST_LINE_LENGTH,
        CLOSING_DELIMITER_NOT_FOUND,
        FILESYSTEM_FILE_NOT_FOUND,
        FILESYSTEM_DIRECTORY_NOT_FOUND,
        FILESYSTEM_PATH_NORMALISATION_FAILED,
        FILESYSTEM_DIRECTORY_NORMALISATION_FAILED,
        FILESYSTEM_FILE_VALIDITY_CHECK_FAILED,
        FILESYSTEM_DIRECTORY_VALIDITY_CHECK_FAILED,
        FILESYSTEM_FAILED_TO_CREATE_DIRECTORY,
        /// <summary>
        /// The last code ends near 5031, which stays clear of every code in CalcResultsStatusCodes.
        /// </summary>
        FILESYSTEM_FAILED_TO_DELETE_DIRECTORY
    }
}
