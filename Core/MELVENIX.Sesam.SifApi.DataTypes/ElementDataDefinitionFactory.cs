/*
 * Creates element definitions behind the IElementDataDefinition interface. isSifData is false when
 * the caller omits it.
 */
namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class ElementDataDefinitionFactory
    {
        public static IElementDataDefinition Create(double[] data, bool isSifData = false)
        {
            return new ElementDataDefinition(data, isSifData);
        }
    }
}
