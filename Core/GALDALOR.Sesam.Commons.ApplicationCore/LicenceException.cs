namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// Represents errors that could potentially threaten due to lack of licenses.
/// </summary>
public class LicenceException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LicenceException"/> class.
    /// </summary>
    /// <param name="exceptionMessage">The exception message.</param>
    public LicenceException(string exceptionMessage)
        : base(exceptionMessage)
    {
    }
}
