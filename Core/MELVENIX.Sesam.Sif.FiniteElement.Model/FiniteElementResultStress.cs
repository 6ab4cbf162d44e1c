/*
 * Wraps element stress results as a FiniteElementResult, taking either an IElementStressResult or
 * an Rvstress cast to RvElementResults.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model
{
    public class FiniteElementResultStress : FiniteElementResult
    {
        public FiniteElementResultStress(IElementStressResult rvstress) : base(rvstress)
        {
        }

        public FiniteElementResultStress(Rvstress rvstress) : base((RvElementResults)rvstress)
        {
        }
    }
}
