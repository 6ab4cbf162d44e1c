namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Raised when the ULS capacity model (stress lines, cross sections, code checks) cannot be built
/// or checked from the model it is given.
/// </summary>
public class SesamCoreUlsCapacityModelException : Exception
{
    public SesamCoreUlsCapacityModelException(string message) : base(message)
    {
    }
}
