/*
 * Contract for a disposable query that lists finite element result cases and returns nodal
 * displacements for a result case number and points.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public interface ISestraResultQuery : System.IDisposable
    {
        System.Collections.Generic.List<Rdresref> GetFiniteElementResultCases();
        System.Collections.Generic.List<INodeDisplacement> GetNodalDisplacements(int ires, System.Collections.Generic.List<Point> elementNodes);
    }
}
