/*
 * Nodal displacement result that passes its values and component definition to
 * FiniteElementNodeResult tagged as Displacement, which sets the wording of component names.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement.Model;

using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

public class FiniteElementNodeDisplacementResult : FiniteElementNodeResult
{
    public FiniteElementNodeDisplacementResult(Rvnoddis rvnoddis, Rdnodres rdnodres) : base (rvnoddis, rdnodres, NodeResultType.Displacement)
    {
    }
}
