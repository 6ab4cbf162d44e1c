namespace Sesam.Connector.Interfaces.exceptions;

/// <summary>
/// A failure that ends the program with <see cref="ErrorCode"/> as its exit code.
/// </summary>
public class ExceptionWithErrorCode : Exception
{
    public ExceptionWithErrorCode(Exception? innerException, int errorCode, string message)
        : base(message, innerException)
    {
        ErrorCode = errorCode;
    }

    public int ErrorCode { get; }
}
