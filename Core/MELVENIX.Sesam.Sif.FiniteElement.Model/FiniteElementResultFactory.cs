/*
 * Creates element results as FiniteElementResultStress. The raw-data overload first assembles an
 * element stress result from the values, the complex flag and the specification's point
 * definition, point coordinates and stress definition, then uses the first overload.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model;


public static class FiniteElementResultFactory
{
    public static IFiniteElementResult Create(IElementStressResult rvstress)
    {
        return new FiniteElementResultStress(rvstress);
    }

    public static IFiniteElementResult Create(bool complex, double[] sifRvstressData, IElementStressResultSpecification resultSpecification)
    {
        return Create(ElementStressResultsFactory.Create(complex, sifRvstressData, resultSpecification.Rdpoints, resultSpecification.Rdielcor, resultSpecification.Rdstress));
    }
}
