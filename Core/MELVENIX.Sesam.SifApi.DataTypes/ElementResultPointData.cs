/*
 * Pairs a result-point definition with its coordinate record. The constructor builds both from raw
 * arrays.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public class ElementResultPointData : IElementResultPointData
    {
        private readonly IElementResultPointDefinition _elementResultPointDefinition;
        private readonly IElementResultPointCoordinates _elementResultPointCoordinates;

        public ElementResultPointData(double[] rdpointsData, double[] rdielcorData)
        {
            _elementResultPointDefinition = ElementResultPointDefinitionFactory.Create(rdpointsData);
            // The definition must be created first, because its Ieltyp and Ijkdim are needed to
            // build the coordinates from rdielcorData.
            _elementResultPointCoordinates = ElementResultPointCoordinatesFactory.Create(rdielcorData, _elementResultPointDefinition.Ieltyp, _elementResultPointDefinition.Ijkdim);
        }
    }
}
