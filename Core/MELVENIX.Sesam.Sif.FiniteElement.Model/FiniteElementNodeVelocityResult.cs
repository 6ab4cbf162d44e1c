/*
 * Nodal velocity result that passes its values and component definition to FiniteElementNodeResult
 * tagged as Velocity, which sets the wording of component names.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model;

public class FiniteElementNodeVelocityResult : FiniteElementNodeResult
{
    public FiniteElementNodeVelocityResult(Rvnodvel rvnodvel, Rdnodres rdnodres) : base(rvnodvel, rdnodres, NodeResultType.Velocity)
    {
    }
}
