/*
 * Supplies stress points from Gauss rules both in the plane and through the thickness. Rule 2 is
 * the default for both, and explicit rule numbers are passed straight through.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class ElementStressPointsEltype28 : ElementStressPoints
    {
        public override ElementStressPointsData GetDefaultInPlaneStressPoints()
        {
            return GetGaussRule(2);
        }

        public override ElementStressPointsData GetDefaultThroughThicknessStressPoints()
        {
            return GetGaussRule(2);
        }

        public override ElementStressPointsData GetInPlaneStressPoints(int intRule)
        {
            return GetGaussRule(intRule);
        }

        public override ElementStressPointsData GetThroughThicknessStressPoints(int intRule)
        {
            return GetGaussRule(intRule);
        }
    }
}
