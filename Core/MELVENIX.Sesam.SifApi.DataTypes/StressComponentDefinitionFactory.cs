/*
 * Creates stress component definitions from a raw record. StressResults passes their component
 * count to its base.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class StressComponentDefinitionFactory
    {
        public static IStressComponentDefinition Create(double[] data)
        {
            return new StressComponentDefinition(data);
        }
    }
}
