using MELVENIX.Sesam.SifApi.CapacityModel;


namespace MELVENIX.Sesam.Sif.CapacityModel;


/// <summary>
/// A factory for creating the various models.
/// </summary>
public static class PrincipalStressComputerFactory
{
    /// <summary>
    /// Creates and instance of PrincipalStressComputerAnalytic.
    /// </summary>
    public static IPrincipalStressComputer Create(bool useAlgebraicOrder)
    {
        return new PrincipalStressComputerAnalytic(useAlgebraicOrder);
    }


    /// <summary>
    /// Creates and instance of PrincipalStressComputer.
    /// </summary>
    public static IPrincipalStressComputer CreateOld()
    {
        // Returns the other implementation, PrincipalStressComputer, which takes no ordering
        // option.
        return new PrincipalStressComputer();
    }

} // PrincipalStressComputerFactory
