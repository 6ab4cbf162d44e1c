using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
	/// <summary>
	/// Class containing check of : section 6.10.3  Buckling check of equivalent beam-column, simple supported stiffener, Field between stiffeners formula Nsd
	/// </summary>
	public class PlateResistanceBetweenStiffenersCriterion : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
	{
		readonly PlateResistanceBetweenStiffenersCriterionSubCriterion1 criterion1;
		readonly PlateResistanceBetweenStiffenersCriterionSubCriterion2 criterion2;
		Utilization? utilization;

		/// <summary>
		/// Default constructor
		/// </summary>
		public PlateResistanceBetweenStiffenersCriterion()
		{
			Description = "Buckling check of equivalent beam-column, simple supported stiffener";
			Reference = "Section 6.10.3";
			this.criterion1 = Use<PlateResistanceBetweenStiffenersCriterionSubCriterion1>();
			this.criterion2 = Use<PlateResistanceBetweenStiffenersCriterionSubCriterion2>();
		}

		/// <see cref="CriterionDefinition{TModel, TLoadData}.Check(EvaluationContext{TModel, TLoadData})"/>
		public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
		{
			// Both sub-criteria are always evaluated, and each one throws its own exception on bad
			// input. The first one to throw stops this check.
			var result1 = criterion1.Check(evaluationContext);
			var eq1Uf1 = result1.Utilization.UsageFactor;
			var result2 = criterion2.Check(evaluationContext);
			var eq2Uf2 = result2.Utilization.UsageFactor;
			// The governing usage factor is the larger of equations 6.83 and 6.84, so either one
			// alone reaching 1.0 fails the field between stiffeners. Both sub-results are kept as
			// children for reporting.
			utilization = new Utilization(Math.Max(eq1Uf1, eq2Uf2), 1.0, this, evaluationContext.Model.CapacityModelId);
			return new CriterionResult(CriterionType.Capacity, this, utilization.Value, result1, result2);
		}
	}


	/// <summary>
	/// Class containing check of : section 6.10.3  Buckling check of equivalent beam-column, simple supported stiffener, Field between stiffeners formula Nsd, equation 6.83
	/// </summary>
	public class PlateResistanceBetweenStiffenersCriterionSubCriterion1 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public PlateResistanceBetweenStiffenersCriterionSubCriterion1()
		{
			Reference = "Equation 6.83";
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
			var ics = StiffenerCheck.GetIndependentProperties(c);
			var a = StiffenerCheck.ResistanceStiffenedPanelToShear(c.Model, ics);
			var tauRdy = a.TauRdy;
			var tauSd = c.Loads.TauSd;
			// TauRdy is the divisor, so a value at or below 1e-8 would give an infinite or
			// meaningless ratio. The check throws here so that only this capacity model is
			// aborted, and the value is written in invariant culture.
			if (tauRdy <= 1e-8)
				throw new SesamCoreUlsCapacityModelException("PlateResistanceBetweenStiffenersCriterionSubCriterion1.Formula -- tauRdy is less or equal to zero, tauRdy = " + tauRdy.ToString(System.Globalization.CultureInfo.InvariantCulture) + RPC201References.Messages.AbortsCurrentCapacityModelB);
			// This is the shear utilisation of the plate field. For example, tauSd = 60 with
			// tauRdy = 120 gives 0.5.
			return tauSd / tauRdy;
		}
	}
}
