/*
 * Element force result built through the FiniteElementResult constructor that takes the raw record
 * unchanged.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model;

public class FiniteElementResultForce : FiniteElementResult
{
    public FiniteElementResultForce(SifApi.DataTypes.Rvforces rvforces) : base(rvforces)
    {
    }
}
