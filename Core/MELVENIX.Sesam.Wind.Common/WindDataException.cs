namespace MELVENIX.Sesam.Wind.Common;

/// <summary>
/// A fault in the user's wind input data; its message is shown to the user as it is.
/// </summary>
public class WindDataException : Exception
{
    public WindDataException(string message) : base(message)
    {
    }

    public WindDataException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
