using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// This class contains a factory for creating IFiniteElementResultSpecification instances
/// </summary>
public static class FiniteElementResultSpecificationFactory
{
    /// <summary>
    /// This method provides a finite element result specification, a finite element stress result specification, instance
    /// </summary>
    /// <param name="sifRdpointsData">Input data to the Rdpoints constructor</param>
    /// <param name="sifRdielcorData">Input data to the Rdielcor constructor</param>
    /// <param name="sifRdstressData">Input data to the Rdstress constructor</param>
    /// <returns>A finite element stress result specification</returns>
    public static IElementStressResultSpecification Create(double[] sifRdpointsData,
        double[] sifRdielcorData, double[] sifRdstressData)
    {
        // The three arrays are parsed here, so malformed card data shows up as an exception from
        // this call.
        return new FiniteElementResultSpecification(sifRdpointsData, sifRdielcorData, sifRdstressData);
    }
}
