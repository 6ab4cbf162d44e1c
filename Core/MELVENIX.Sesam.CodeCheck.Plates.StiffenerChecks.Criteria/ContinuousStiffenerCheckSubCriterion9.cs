/*
 * Defines an Euler stiffener criterion that differs from its base only by citing Equation 6.71.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
    public class ContinuousStiffenerCheckSubCriterion9 : StiffenerCheck.StiffenerCheckEulerCriterion
    {
        public ContinuousStiffenerCheckSubCriterion9()
            : base()
        {
            // Runs after base(), so this value replaces any reference the base set.
            Reference = "Equation 6.71";
        }
    }
}
