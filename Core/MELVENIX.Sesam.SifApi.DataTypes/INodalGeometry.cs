/*
 * Gives thickness and section objects a shared geometry number.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public interface INodalGeometry
    {
        int GeometryNumber { get; }
    }
}
