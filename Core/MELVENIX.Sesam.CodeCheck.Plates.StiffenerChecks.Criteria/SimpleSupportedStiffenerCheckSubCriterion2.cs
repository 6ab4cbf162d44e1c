/*
 * Computes the Equation 6.65 plate-side utilization, which SimpleSupportedStiffenerCheckCriterion
 * runs together with Equation 6.64. It uses the plate-side resistances NkpRd and MpRd from
 * StiffenerCheck.ResistanceParametersStiffeners. The eccentric axial moment, lateral-load moment
 * and amplification are the same as in 6.64, and the tension-field term is added.
 */
using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
	/// <summary>
	/// Class containing check of : section 6.10.3  Buckling check of equivalent beam-column, simple supported stiffener, Equation 6.65
	/// </summary>
	public class SimpleSupportedStiffenerCheckSubCriterion2 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public SimpleSupportedStiffenerCheckSubCriterion2()
		{
			Reference = "Equation 6.65";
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
		public static double Formula(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
		{
			StiffenerResistanceParameters resistanceStiffener = StiffenerCheck.ResistanceParametersStiffeners(c);
			var Nsd = c.Loads.Nsd;
			var NkpRd = resistanceStiffener.NkpRd;
			var MpRd = resistanceStiffener.MpRd;
			var NE = resistanceStiffener.NE;
			var ics = StiffenerCheck.GetIndependentProperties(c);
			var resistanceStiffenedPanelShearStress = StiffenerCheck.ResistanceStiffenedPanelToShear(c.Model, ics);
			var tauRd = resistanceStiffenedPanelShearStress.TauRd;
			var TauRdy = resistanceStiffenedPanelShearStress.TauRdy;
			var TauSd = c.Loads.TauSd;
			var zstar = c.Loads.CrossSectionDistanceXyzStar[2];
			var L = c.Model.StiffenerLength;
			var tensionFieldParameter = UtilityStiffenerFormulas.TensionFieldParameter(c.Model.TensionField, TauSd, tauRd, TauRdy);
			var designLetaralLoad = StiffenerCheck.GetDesignLateralLoad(c);
			var QSdPlateSide = Math.Abs(designLetaralLoad.QSdPlateSide);
			// Example: Nsd = 100 and NkpRd = 400 give 0.25. The moment 100·0.05 + 10·16/8 = 25
			// over MpRd·(1 - 100/1000) = 300·0.9 = 270 gives about 0.093, for a total near 0.343
			// plus the tension-field term. Because the plate-side load is taken as absolute, the
			// lateral moment adds to Nsd·z* whatever its sign.
			var field = Nsd / NkpRd + (Nsd * zstar + Math.Abs(QSdPlateSide * L * L / 8)) / (MpRd * (1 - Nsd / NE)) + tensionFieldParameter;
			return field;
		}
	}
}
