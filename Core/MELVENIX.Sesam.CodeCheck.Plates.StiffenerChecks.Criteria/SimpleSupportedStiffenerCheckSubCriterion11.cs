/*
 * Computes the Equation 6.64 plate-side utilization of the simply supported stiffener as an
 * axial-bending interaction. Stiffener resistances come from
 * StiffenerCheck.ResistanceParametersStiffeners and shear resistances from the stiffened-panel
 * shear check. The lateral load comes from the recorded design lateral load, and a tension-field
 * term is added at the end. SimpleSupportedStiffenerCheckCriterion runs it when the plate side is
 * checked.
 */
using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
	/// <summary>
	/// Class containing check of : section 6.10.3  Buckling check of equivalent beam-column, simple supported stiffener, Equation 6.64
	/// </summary>
	public class SimpleSupportedStiffenerCheckSubCriterion11 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public SimpleSupportedStiffenerCheckSubCriterion11()
		{
			Reference = "Equation 6.64";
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
			var NRd = resistanceStiffener.NRd;
			var MstRd = resistanceStiffener.MstRd;
			var NE = resistanceStiffener.NE;
			var ics = StiffenerCheck.GetIndependentProperties(c);
			var resistanceStiffenedPanelShearStress = StiffenerCheck.ResistanceStiffenedPanelToShear(c.Model, ics);
			var tauRd = resistanceStiffenedPanelShearStress.TauRd;
			var TauRdy = resistanceStiffenedPanelShearStress.TauRdy;
			var TauSd = c.Loads.TauSd;
			var zstar = c.Loads.CrossSectionDistanceXyzStar[2];
			var L = c.Model.StiffenerLength;
			// The tension-field contribution depends on the model's TensionField option, the shear
			// stress and both shear resistances.
			var tensionFieldParameter = UtilityStiffenerFormulas.TensionFieldParameter(c.Model.TensionField, TauSd, tauRd, TauRdy);
			var designLetaralLoad = StiffenerCheck.GetDesignLateralLoad(c);
			var QSdPlateSide = Math.Abs(designLetaralLoad.QSdPlateSide);
			// Axial terms plus a moment term amplified by 1/(1 - Nsd/NE). With Nsd = 100, NksRd =
			// 500 and NRd = 1000, the axial terms cancel (0.2 - 0.2 = 0). With z* = 0.05, q = 10
			// and L = 4, the moment is 5 + 20 = 25. MstRd = 200 and NE = 1000 then give 25 / 180 ≈
			// 0.139 before the tension-field term. As Nsd nears NE, the denominator approaches
			// zero.
			var field = Nsd / NksRd - 2 * Nsd / NRd + (Nsd * zstar + Math.Abs(QSdPlateSide * L * L / 8)) / (MstRd * (1 - Nsd / NE)) + tensionFieldParameter;
			return field;
		}
	}
}
