/*
 * Computes the Equation 6.66 stiffener-side utilization, which runs when GetConditionOnQsd finds
 * the lateral-load moment at least Nsd·z*. Unlike the plate-side equations, it subtracts the
 * eccentric axial moment from the lateral-load moment. It divides by the stiffener-side resistance
 * Ms2Rd with the same amplification, and adds the tension-field term.
 */
using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
	/// <summary>
	/// Class containing check of : section 6.10.3  Buckling check of equivalent beam-column, simple supported stiffener, Equation 6.66
	/// </summary>
	public class SimpleSupportedStiffenerCheckSubCriterion3 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public SimpleSupportedStiffenerCheckSubCriterion3()
		{
			Reference = "Equation 6.66";
		}

		/// <see cref="CriterionDefinition{TModel, TLoadData}.Check(EvaluationContext{TModel, TLoadData})"/>
		public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
		{
			return new CriterionResult(this, new Utilization(Formula(evaluationContext), 1.0, this, evaluationContext.Model.CapacityModelId));
		}

		/// <summary>
		/// Computes the utilization
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public double Formula(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
		{
			StiffenerResistanceParameters resistanceStiffener = StiffenerCheck.ResistanceParametersStiffeners(c);
			var Nsd = c.Loads.Nsd;
			var NksRd = resistanceStiffener.NksRd;
			var Ms2Rd = resistanceStiffener.Ms2Rd;
			var NE = resistanceStiffener.NE;
			var ics = StiffenerCheck.GetIndependentProperties(c);
			var resistanceStiffenedPanelShearStress = StiffenerCheck.ResistanceStiffenedPanelToShear(c.Model, ics);
			var tauRd = resistanceStiffenedPanelShearStress.TauRd;
			var TauRdy = resistanceStiffenedPanelShearStress.TauRdy;
			var TauSd = c.Loads.TauSd;
			var zstar = c.Loads.CrossSectionDistanceXyzStar[2]; // only the eccentricity
			var L = c.Model.StiffenerLength;
			var tensionFieldParameter = UtilityStiffenerFormulas.TensionFieldParameter(c.Model.TensionField, TauSd, tauRd, TauRdy);
			var designLetaralLoad = StiffenerCheck.GetDesignLateralLoad(c);
			// This is the lateral-load moment of a simply supported span under the stiffener-side
			// load. For example, q = 10 and L = 4 give 20.
			var MQX = Math.Abs(designLetaralLoad.QSdStiffenerSide) * Math.Pow(L, 2) / 8;
			// With Nsd = 100 and z* = 0.05, the moment is 20 - 5 = 15. Ms2Rd = 200 and NE = 1000
			// then give 15 / 180 ≈ 0.083, plus 100 / NksRd. When this equation is chosen through
			// GetConditionOnQsd, the numerator is not negative.
			var field = Nsd / NksRd + (Math.Abs(MQX) - Nsd * zstar) / (Ms2Rd * (1 - Nsd / NE)) + tensionFieldParameter;
			return field;
		}
	}
}
