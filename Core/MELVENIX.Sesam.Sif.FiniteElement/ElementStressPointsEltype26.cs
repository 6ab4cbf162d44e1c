/*
 * Supplies stress points from a triangle (Hammer) rule in the plane and a Gauss rule through the
 * thickness. The defaults are rule 3 in the plane and rule 2 through the thickness, and explicit
 * rule numbers are passed straight through.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class ElementStressPointsEltype26 : ElementStressPoints
    {
        public override ElementStressPointsData GetDefaultInPlaneStressPoints()
        {
            return GetTriangleRule(3);
        }

        public override ElementStressPointsData GetDefaultThroughThicknessStressPoints()
        {
            return GetGaussRule(2);
        }

        public override ElementStressPointsData GetInPlaneStressPoints(int intRule)
        {
            return GetTriangleRule(intRule);
        }

        public override ElementStressPointsData GetThroughThicknessStressPoints(int intRule)
        {
            return GetGaussRule(intRule);
        }
    }
}
