/*
 * Runs the section 6.10 beam-column buckling check for a stiffener whose two end cross-sections
 * share one support type, and reports the largest usage factor among its sub-criteria. Check first
 * settles the boundary case: both ends Continuous returns a zero utilization at once, unequal ends
 * are logged and abort, and only both ends Sniped go on. It then records the design lateral load,
 * uses GetConditionOnQsd to pick the stiffener-side equations and GetCriteriaResult to run them
 * with the shared checks. The result holds every sub-result as a child and records geometry,
 * section properties and loads for reporting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
	/// <summary>
	/// Class containing check of section 6.10.1  Buckling check of equivalent beam-column, max usage factor as simple supported stiffener
	/// </summary>
	public class SimpleSupportedStiffenerCheckCriterion : SimpleSupportedStiffenerCheckCriterionDefinition
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public SimpleSupportedStiffenerCheckCriterion()
		{
			Description = "MELVENIX-RP-C201, Section 6.10 Buckling check of equivalent beam-column. " +
				"Buckling check of equivalent beam-column, max usage factor as simple supported stiffener";
			Reference = "Section 6.10.1";
		}

		/// <see cref="CriterionDefinition{TModel, TLoadData}.Check(EvaluationContext{TModel, TLoadData})"/>
		public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
		{
			// These are the bounds of the returned Utilization. utMinimum is also the usage
			// reported when the check is skipped for continuous ends.
			const double utMinimum = 0.0;
			const double utMaximum = 1.0;
			StiffenerCheckModel model = evaluationContext.Model;

			// With both ends Continuous, no beam-column equation runs here and a usage of 0.0 is
			// returned, so this criterion cannot govern in that case.
			bool conditionToCheckSection8 = model.FirstCrossSectionSupportType == StiffenerCheckModel.StiffenerBoundaryConditionOption.Continuous &&
											model.ThirdCrossSectionSupportType == StiffenerCheckModel.StiffenerBoundaryConditionOption.Continuous;
			if (conditionToCheckSection8)
				return new CriterionResult(CriterionType.Capacity, this, new Utilization(utMinimum, utMaximum, this, model.CapacityModelId));

			// Any mix of support types is logged and then raised as a capacity-model exception,
			// which ends evaluation of this capacity model here.
			if (model.FirstCrossSectionSupportType != model.ThirdCrossSectionSupportType)
			{
				MELVENIX.Sesam.Core.Workflow.Network.Logger.LogError(
					"*** Mixed boundary conditions are not yet implemented. The first and second cross-section support types are not equal." + Environment.NewLine +
					"First cross-section support type: " + model.FirstCrossSectionSupportType.ToString() + Environment.NewLine +
					"Second cross-section support type: " + model.ThirdCrossSectionSupportType.ToString() + Environment.NewLine, false);
				throw new SesamCoreUlsCapacityModelException("SimpleSupportedStiffenerCheckCriterion.CriterionResult." + RPC201References.Messages.AbortsCurrentCapacityModel);
			}

			// The initial shear check runs before the design lateral load is computed and
			// recorded. GetConditionOnQsd and the sub-criteria below take that load through
			// StiffenerCheck.GetDesignLateralLoad.
			StiffenerCheck.InitialShearCheck(evaluationContext, nameof(SimpleSupportedStiffenerCheckCriterion));

			// Compute and register design loads
			evaluationContext.RecordVariableValue(
				VariableDefinition.DefineTypedVariable<DesignLateralLoadParameters>("DesignLateralLoadParameters", "The equivalent lateral load parameters"),
				StiffenerCheck.ComputeDesignLateralLoad(StiffenerCheck.GetIndependentProperties(evaluationContext), StiffenerCheck.GetDependentProperties(evaluationContext), evaluationContext.Model, evaluationContext.Loads));

			// z* is the third component of CrossSectionDistanceXyzStar. The -1e-6 tolerance lets
			// tiny negative values pass, such as -1e-8, while a value such as -0.001 aborts.
			if (evaluationContext.Loads.CrossSectionDistanceXyzStar[2] < -1e-6)			// Value depends on the finite element margin for error
				throw new SesamCoreUlsCapacityModelException("SimpleSupportedStiffenerCheckCriterion.Check -- z* is less than zero, z* = " + evaluationContext.Loads.CrossSectionDistanceXyzStar[2].ToString(System.Globalization.CultureInfo.InvariantCulture) + RPC201References.Messages.AbortsCurrentCapacityModelB);

			// True selects the stiffener-side criteria 3 and 4; false selects criteria 12 and 13.
			var conditionOnQSd = GetConditionOnQsd(evaluationContext);
			// Both ends are equal at this point, so only the both-Sniped case is evaluated. Any
			// other shared support type throws in the else branch.
			bool condition8 = model.FirstCrossSectionSupportType == StiffenerCheckModel.StiffenerBoundaryConditionOption.Sniped &&
			model.ThirdCrossSectionSupportType == StiffenerCheckModel.StiffenerBoundaryConditionOption.Sniped;
			Dictionary<string, CriterionResult> criteriaResult;
			if (condition8)
				criteriaResult = GetCriteriaResult(evaluationContext, conditionOnQSd, criterion1, criterion11, criterion2, criterion3, criterion4, criterion12, criterion13, criterion6, criterion7, criterion5, criterion9, criterion10);
			else throw new SesamCoreUlsCapacityModelException("SimpleSupportedStiffenerCheckCriterion.CriterionResult -- Mixed boundary conditions are not yet implemented. " + RPC201References.Messages.AbortsCurrentCapacityModel);

			// Flattens the results, in dictionary order, into the child results and a parallel
			// list of their usage factors.
			var criteriaResults = new List<CriterionResult>();
			var utList = new List<double>();
			foreach (KeyValuePair<string, CriterionResult> equationsResult in criteriaResult)
			{
				criteriaResults.Add(equationsResult.Value);
				utList.Add(equationsResult.Value.UsageFactor);
			}
			var crits = criteriaResults.ToArray();

			// The governing usage is the maximum. The list is not empty, because GetCriteriaResult
			// adds six entries on every path that returns.
			var ut = utList.Max();
			var utility = new Utilization(ut, utMaximum, this, model.CapacityModelId);
			var critResult = new CriterionResult(CriterionType.Capacity, this, utility, crits);

			// From here on, values are only recorded on the result for reporting; none of them
			// changes the usage factor.
			critResult.RecordVariableValue(Se1, evaluationContext.Loads.EffectivePlateGeometry.Se1);
			critResult.RecordVariableValue(Se2, evaluationContext.Loads.EffectivePlateGeometry.Se2);
			// Thickness and width are recorded as averages of the two sides. For example, T1 = 10
			// and T2 = 12 record 11.
			var t = (model.PlateGeometry.T1 + model.PlateGeometry.T2) / 2.0;
			critResult.RecordVariableValue(PlateThickness, t);
			var s = (model.PlateGeometry.S1 + model.PlateGeometry.S2) / 2.0;
			critResult.RecordVariableValue(PlateWidth, s);

			var dp = StiffenerCheck.GetDependentProperties(evaluationContext);
			critResult.RecordVariableValue(EffectiveAreaCombinedCrossSection, dp.EffectiveAreaCombinedCrossSection);
			critResult.RecordVariableValue(InertiaMomentY, dp.InertiaMomentY);
			critResult.RecordVariableValue(InertiaMomentZ, dp.InertiaMomentZ);
			critResult.RecordVariableValue(InertiaMomentYZ, dp.InertiaMomentYZ);

			var ic = StiffenerCheck.GetIndependentProperties(evaluationContext);
			critResult.RecordVariableValue(Isp, ic.Isp);
			critResult.RecordVariableValue(Ipo, ic.Ipo);

			critResult.RecordVariableValue(Nsd, evaluationContext.Loads.Nsd);
			// SigmaXSd is recorded from the first entry, the same value as SigmaXSd1.
			critResult.RecordVariableValue(SigmaXSd, evaluationContext.Loads.SigmaXSd[0]);
			critResult.RecordVariableValue(SigmaXSd1, evaluationContext.Loads.SigmaXSd[0]);
			critResult.RecordVariableValue(SigmaXSd2, evaluationContext.Loads.SigmaXSd[1]);
			critResult.RecordVariableValue(SigmaYSd, evaluationContext.Loads.SigmaYSd);
			critResult.RecordVariableValue(SigmaY1Sd, evaluationContext.Loads.SigmaY1Sd);
			critResult.RecordVariableValue(SigmaY2Sd, evaluationContext.Loads.SigmaY2Sd);
			critResult.RecordVariableValue(TauSd, evaluationContext.Loads.TauSd);

			var dl = StiffenerCheck.GetDesignLateralLoad(evaluationContext);
			critResult.RecordVariableValue(Qdir, dl.Qdir);
			critResult.RecordVariableValue(QFE, dl.QFE);
			critResult.RecordVariableValue(Q0P, dl.Q0PlateSide);
			critResult.RecordVariableValue(Q0S, dl.Q0StiffenerSide);
			critResult.RecordVariableValue(QSdP, dl.QSdPlateSide);
			critResult.RecordVariableValue(QSdS, dl.QSdStiffenerSide);

			// The eccentricity and the Z axis of the section orientation are recorded as vectors.
			critResult.RecordVariableVector(StiffenerSectionEccentricity, model.EngineeringTransformationEccentricityAndSectionOrientation.Eccentricity);
			critResult.RecordVariableVector(StiffenerSectionOrientation, model.EngineeringTransformationEccentricityAndSectionOrientation.Orientation.Z.Xyz);
			critResult.RecordVariableVector(CombinedSectionDistances, evaluationContext.Loads.CombinedSectionDistances);
			critResult.RecordVariableVector(CombinedSectionDistancesEffective, evaluationContext.Loads.CombinedSectionDistancesEffective);

			var (sectionModulusDistance1, sectionModulusDistance2) = StiffenerChecks.CrossSection.CombinedCrossSectionComputer.GetSectionModuliDistances(StiffenerCheck.GetDependentProperties(evaluationContext));
			// The limits run from minus the second section-modulus distance to plus the first. For
			// example, distances 120 and 80 give [-80, 120].
			critResult.RecordVariableVector(CrossSectionLimits, new double[] { -sectionModulusDistance2, sectionModulusDistance1 });
			// Only the last component of CrossSectionDistanceXyzStar is stored, wrapped in a
			// one-element array.
			critResult.RecordVariableVector(CrossSectionDistanceXyzStar, new double[] { evaluationContext.Loads.CrossSectionDistanceXyzStar.Last() });
			critResult.RecordVariableVector(AxialLoads, evaluationContext.Loads.AxialForces);
			critResult.RecordVariableVector(AxialLoadsPlate, evaluationContext.Loads.AxialForcesPlate);
			critResult.RecordVariableVector(AxialLoadsBeam, evaluationContext.Loads.AxialForcesBeam);
			critResult.RecordVariableVector(MomentsAboutNeutralAxis, evaluationContext.Loads.MomentsAboutNeutralAxis);
			critResult.RecordVariableVector(MomentsAboutNeutralAxisPlate, evaluationContext.Loads.MomentsAboutNeutralAxisPlate);
			critResult.RecordVariableVector(MomentsAboutNeutralAxisBeamForce, evaluationContext.Loads.MomentsAboutNeutralAxisBeamForce);
			critResult.RecordVariableVector(MomentsAboutNeutralAxisBeamMoment, evaluationContext.Loads.MomentsAboutNeutralAxisBeamMoment);
			critResult.RecordVariableVector(AverageLongitudinalMembraneStresses, evaluationContext.Loads.AverageLongitudinalMembraneStresses);
			critResult.RecordVariableVector(AverageTransverseMembraneStresses, evaluationContext.Loads.AverageTransverseMembraneStresses);
			critResult.RecordVariableVector(AverageShearStresses, evaluationContext.Loads.AverageShearStresses);

			return critResult;
		}

		/// <summary>
		/// Condition to run section 8
		/// </summary>
		/// <param name="evaluationContext"></param>
		/// <returns></returns>
		bool ConditionSection8(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
		{
			// Runs criteria 9 and 10 and returns true only when the model's support type is Sniped
			// and both usage factors are at most 1.0. For example, usages of 0.8 and 1.02 give
			// false.
			var web = criterion9.Check(evaluationContext);
			var uw = web.Utilization.UsageFactor;
			var flange = criterion10.Check(evaluationContext);
			var uf = flange.Utilization.UsageFactor;

			return (StiffenerCheckModel.GetSupportType(evaluationContext.Model) == StiffenerCheckModel.StiffenerBoundaryConditionOption.Sniped && uw <= 1.0 && uf <= 1.0) ? true : false;
		}

		/// <summary>
		/// Return the utility formulas and the results
		/// </summary>
		/// <param name="evaluationContext"></param>
		/// <param name="conditionOnQSd"></param>
		/// <param name="criterion1"></param>
		/// <param name="criterion11"></param>
		/// <param name="criterion2"></param>
		/// <param name="criterion3"></param>
		/// <param name="criterion4"></param>
		/// <param name="criterion12"></param>
		/// <param name="criterion13"></param>
		/// <param name="criterion6"></param>
		/// <param name="criterion7"></param>
		/// <param name="criterion5"></param>
		/// <param name="criterion9"></param>
		/// <param name="criterion10"></param>
		/// <returns></returns>
		public static Dictionary<string, CriterionResult> GetCriteriaResult(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext, bool conditionOnQSd,
			SimpleSupportedStiffenerCheckSubCriterion1 criterion1, SimpleSupportedStiffenerCheckSubCriterion11 criterion11, SimpleSupportedStiffenerCheckSubCriterion2 criterion2,
			SimpleSupportedStiffenerCheckSubCriterion3 criterion3, SimpleSupportedStiffenerCheckSubCriterion4 criterion4, SimpleSupportedStiffenerCheckSubCriterion12 criterion12,
			SimpleSupportedStiffenerCheckSubCriterion13 criterion13, PlateResistanceBetweenStiffenersCriterionSubCriterion1 criterion6, PlateResistanceBetweenStiffenersCriterionSubCriterion2 criterion7,
			StiffenerShearCheckCriterionSubCriterion1 criterion5, StiffenerLocalBucklingCriterionSubCriterion1 criterion9,
			StiffenerLocalBucklingCriterionSubCriterion2 criterion10)
		{
			// Results are keyed by each criterion's Reference, so every criterion passed in needs
			// a distinct Reference. Dictionary.Add throws ArgumentException on a repeated key.
			var criteriaResults = new Dictionary<string, CriterionResult>();
			DesignLateralLoadParameters designLateralLoad = StiffenerCheck.GetDesignLateralLoad(evaluationContext);
			StiffenerLoads loads = evaluationContext.Loads;
			// Repeats the z* guard, so this method aborts on the same condition when it is called
			// on its own.
			if (loads.CrossSectionDistanceXyzStar[2] < -1e-6)     // Value depends on the finite element margin for error
				throw new SesamCoreUlsCapacityModelException("SimpleSupportedStiffenerCheckCriterion.GetCriteria -- z* is less than zero, z* = " + loads.CrossSectionDistanceXyzStar[2].ToString(System.Globalization.CultureInfo.InvariantCulture) + RPC201References.Messages.AbortsCurrentCapacityModelB);

			// PlateSide or BothSides runs criteria 11 and 2, which are Equations 6.64 and 6.65.
			bool checkSection11 = designLateralLoad.ColumnCheckSide == ColumnCheckSideOption.BothSides || designLateralLoad.ColumnCheckSide == ColumnCheckSideOption.PlateSide ? true : false;
			if (checkSection11)
			{
				// The design lateral load is recorded again before the side-specific checks read
				// it.
				evaluationContext.RecordVariableValue(VariableDefinition.DefineTypedVariable<DesignLateralLoadParameters>("DesignLateralLoadParameters", "The equivalent lateral load parameters"), designLateralLoad);
				criteriaResults.Add(criterion11.Reference, criterion11.Check(evaluationContext));
				criteriaResults.Add(criterion2.Reference, criterion2.Check(evaluationContext));
			}

			// StiffenerSide or BothSides runs one stiffener-side pair chosen by conditionOnQSd.
			// With BothSides, four side-specific results are added.
			bool checkSections12And13 = designLateralLoad.ColumnCheckSide == ColumnCheckSideOption.StiffenerSide || designLateralLoad.ColumnCheckSide == ColumnCheckSideOption.BothSides ? true : false;
			if (checkSections12And13)
			{
				evaluationContext.RecordVariableValue(VariableDefinition.DefineTypedVariable<DesignLateralLoadParameters>("DesignLateralLoadParameters", "The equivalent lateral load parameters"), designLateralLoad);
				// If the lateral-load moment is at least Nsd times z*, as decided in
				// GetConditionOnQsd, criteria 3 (Equation 6.66) and 4 run; otherwise criteria 12
				// and 13 run.
				if (conditionOnQSd)
				{
					criteriaResults.Add(criterion3.Reference, criterion3.Check(evaluationContext));
					criteriaResults.Add(criterion4.Reference, criterion4.Check(evaluationContext));
				}
				else
				{
					criteriaResults.Add(criterion12.Reference, criterion12.Check(evaluationContext));
					criteriaResults.Add(criterion13.Reference, criterion13.Check(evaluationContext));
				}
			}

			// These six checks run for every column side, so the dictionary ends up with between
			// six and ten entries.
			criteriaResults.Add(criterion1.Reference, criterion1.Check(evaluationContext));
			criteriaResults.Add(criterion5.Reference, criterion5.Check(evaluationContext));
			criteriaResults.Add(criterion6.Reference, criterion6.Check(evaluationContext));
			criteriaResults.Add(criterion7.Reference, criterion7.Check(evaluationContext));
			criteriaResults.Add(criterion9.Reference, criterion9.Check(evaluationContext));
			criteriaResults.Add(criterion10.Reference, criterion10.Check(evaluationContext));
			return criteriaResults;
		}

		/// <summary>
		/// Condition to run criteria 
		/// </summary>
		/// <param name="evaluationContext"></param>
		/// <returns></returns>
		public static bool GetConditionOnQsd(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
		{
			// Compares the simply supported lateral-load moment |q|·L²/8 with the eccentric axial
			// moment Nsd·z*, written without division as |q|·L² >= 8·Nsd·z*. For example, q = 10,
			// L = 4, Nsd = 100 and z* = 0.1 give 160 >= 80, which is true. Equal sides also give
			// true.
			var Nsd = evaluationContext.Loads.Nsd;
			var z = evaluationContext.Loads.CrossSectionDistanceXyzStar[2];
			var L = evaluationContext.Model.StiffenerLength;
			var dl = StiffenerCheck.GetDesignLateralLoad(evaluationContext);
			return Math.Abs(dl.QSdStiffenerSide) * Math.Pow(L, 2) >= 8.0 * Nsd * z ? true : false;
		}
	}
}
