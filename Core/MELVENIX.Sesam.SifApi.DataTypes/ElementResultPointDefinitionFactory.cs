/*
 * Builds result-point definitions from a raw record array behind the IElementResultPointDefinition
 * interface.
 */
namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class ElementResultPointDefinitionFactory
    {
        public static IElementResultPointDefinition Create(double[] data)
        {
            return new ElementResultPointDefinition(data);
        }
    }
}
