/*
 * Builds element reference records. elementType and numberOfNodes must come from the element's own
 * definition record, and isSifData defaults to false.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class ReferenceToElementDataFactory
    {
        public static IReferenceToElementData Create(int elementType, int numberOfNodes, double[] data, bool isSifData = false)
        {
            return new ReferenceToElementData(elementType, numberOfNodes, data, isSifData);
        }
    }
}
