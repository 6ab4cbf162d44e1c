/*
 * Reuses the base Euler criterion and only sets its reference to Equation 6.71 / 6.76.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
    public class ContinuousStiffenerCheckSubCriterionEuler : StiffenerCheck.StiffenerCheckEulerCriterion
    {
        public ContinuousStiffenerCheckSubCriterionEuler()
        {
            Reference = "Equation 6.71 / 6.76";
        }
    }
}
