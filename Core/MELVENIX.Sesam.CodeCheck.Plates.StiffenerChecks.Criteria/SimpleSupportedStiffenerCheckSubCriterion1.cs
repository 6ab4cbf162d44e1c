using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
	/// <summary>
	/// Class containing check of : section 6.10.3  Buckling check of equivalent beam-column, simple supported stiffener, Equation 6.63
	/// </summary>
	public class SimpleSupportedStiffenerCheckSubCriterion1 : StiffenerCheck.StiffenerCheckEulerCriterion
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public SimpleSupportedStiffenerCheckSubCriterion1()
		{
			// The utilisation formula is inherited from the shared Euler criterion. This class
			// only sets its reference.
			Reference = "Equation 6.63";
		}
	}
}
