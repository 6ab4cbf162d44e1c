namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>A hot-spot patch that the fatigue model verifier cannot handle.</summary>
public class FatigueModelVerifierException : Exception
{
    public FatigueModelVerifierException(string message) : base(message)
    {
    }
}
