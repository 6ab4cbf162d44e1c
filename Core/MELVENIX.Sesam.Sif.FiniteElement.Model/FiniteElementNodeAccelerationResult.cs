/*
 * Nodal acceleration result that passes its values and component definition to
 * FiniteElementNodeResult tagged as Acceleration, which sets the wording of component names.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model;

public class FiniteElementNodeAccelerationResult : FiniteElementNodeResult
{
    public FiniteElementNodeAccelerationResult(Rvnodacc rvnodacc, Rdnodres rdnodres) : base(rvnodacc, rdnodres, NodeResultType.Acceleration)
    {
    }
}
