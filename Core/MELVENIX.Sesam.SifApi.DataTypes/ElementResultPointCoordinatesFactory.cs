/*
 * Builds result-point coordinate objects. Take the element type and dimension from the
 * result-point definition that matches this coordinate record, as ElementResultPointData does.
 */
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class ElementResultPointCoordinatesFactory
    {
        public static IElementResultPointCoordinates Create(double[] data, SesamFiniteElementType ieltyp, int ijkdim)
        {
            return new ElementResultPointCoordinates(data, ieltyp, ijkdim);
        }
    }
}
