namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Raised when the data of an element (its geometry or results) is degenerated, so that a check
/// point on it cannot be checked.
/// </summary>
public class SesamCoreDegeneratedDataException : Exception
{
    public SesamCoreDegeneratedDataException(string message) : base(message)
    {
    }
}
