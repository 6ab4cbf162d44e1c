/*
 * Computes the Equation 6.84 utilization for the plate field between stiffeners. It divides the
 * design transverse stress SigmaYSd by the unstiffened-plate buckling resistance, reduced for
 * shear. Plate thickness and spacing are averaged over the two sides. The helper chain in the
 * unstiffened-plate formulas then derives the slenderness, the reduction factors and the
 * resistance.
 */
using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using u = MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate.UtilityUnstiffenedFormulas;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
	/// <summary>
	/// Class containing check of : section 6.10.3  Buckling check of equivalent beam-column, simple supported stiffener, Field between stiffeners , equation 6.84
	/// </summary>
	public class PlateResistanceBetweenStiffenersCriterionSubCriterion2 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public PlateResistanceBetweenStiffenersCriterionSubCriterion2()
		{
			Reference = "Equation 6.84";
		}

		/// <see cref="CriterionDefinition{TModel, TLoadData}.Check(EvaluationContext{TModel, TLoadData})"/>
		public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
		{
			// Usage is set against a limit of 1.0 and tagged with the model's capacity model id.
			return new CriterionResult(this, new Utilization(Formula(evaluationContext), 1.0, this, evaluationContext.Model.CapacityModelId));
		}

		/// <summary>
		/// Computes the utilization
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public static double Formula(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
		{
			var stiffenerCheckModel = c.Model;
			// Averages the two sides. For example, T1 = 10 and T2 = 12 give t = 11, and S1 = S2 =
			// 660 then give beta = 1320 / 22 = 60.
			var t = (stiffenerCheckModel.PlateGeometry.T1 + stiffenerCheckModel.PlateGeometry.T2) / 2.0;
			var beta = (stiffenerCheckModel.PlateGeometry.S1 + stiffenerCheckModel.PlateGeometry.S2) / (2.0 * t);
			var L = stiffenerCheckModel.StiffenerLength;
			var mat = stiffenerCheckModel.Material;
			var fy = mat.fy;
			var eModulus = mat.E;
			var halpha = u.ComputeHalpha(beta);
			var tauSd = c.Loads.TauSd;
			var Psd = c.Loads.Psd;
			var sigmaYSd = c.Loads.SigmaYSd;
			var kp = u.ComputeKp(Psd, beta, fy, halpha);
			var lambdaC = u.ComputeLambdac(beta, fy, eModulus);
			var miu = u.ComputeMiu(lambdaC);
			var kk = u.ComputeKappa(lambdaC, miu);
			var sigmaRdx = u.ComputeBucklingResistanceUnstiffenedPlate(t, L, mat, kp, kk);
			// Shear reduction factor. tauSd/fy = 0.3 gives sqrt(1 - 0.27) ≈ 0.854, and the sign of
			// tauSd drops out. Once |tauSd|/fy exceeds about 0.577 the argument is negative and
			// Math.Sqrt returns NaN.
			var F = Math.Sqrt(1.0 - 3 * Math.Pow(tauSd / fy, 2));
			return sigmaYSd / (F * sigmaRdx);
		}
	}
}
