/*
 * Builds stress results for one element. StressResults passes the result-point count from rdpoints
 * and the component count from rdstress to its base along with data.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class ElementStressResultsFactory
    {
        public static IElementStressResult Create(bool complex, double[] data, IElementResultPointDefinition rdpoints, IElementResultPointCoordinates rdielcor, IStressComponentDefinition rdstress)
        {
            return new StressResults(complex, data, rdpoints, rdielcor, rdstress);
        }
    }
}
