using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// This class contains a finite element result specification which holds all relevant information for setting up element results
/// </summary>
public class FiniteElementResultSpecification : IElementStressResultSpecification
{
    /// <summary>
    /// Provides the constructor of the FiniteElementResultSpecification class
    /// </summary>
    /// <param name="sifRdpointsData">Input data to the Rdpoints constructor</param>
    /// <param name="sifRdielcorData">Input data to the Rdielcor constructor</param>
    /// <param name="sifRdstressData">Input data to the Rdstress constructor</param>
    public FiniteElementResultSpecification(double[] sifRdpointsData,
                                                 double[] sifRdielcorData,
                                                 double[] sifRdstressData)
    {
        // Rdpoints is created first because its Ieltyp and Ijkdim are needed to build Rdielcor.
        Rdpoints = ElementResultPointDefinitionFactory.Create(sifRdpointsData);
        Rdielcor = ElementResultPointCoordinatesFactory.Create(sifRdielcorData, Rdpoints.Ieltyp, Rdpoints.Ijkdim);
        Rdstress = StressComponentDefinitionFactory.Create(sifRdstressData);
    }

    /// <summary>
    /// Provides the RDPOINTS card
    /// </summary>
    public IElementResultPointDefinition Rdpoints { get; }

    /// <summary>
    /// Provides the RDIELCOR card
    /// </summary>
    public IElementResultPointCoordinates Rdielcor { get; }

    /// <summary>
    /// Provides the RDSTRESS card
    /// </summary>
    public IStressComponentDefinition Rdstress { get; }
}
