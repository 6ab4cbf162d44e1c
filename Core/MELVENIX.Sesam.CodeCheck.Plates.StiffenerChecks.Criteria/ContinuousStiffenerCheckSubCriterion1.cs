/*
 * Provides the first plate-side interaction formula of the continuous stiffener check as a usage
 * factor that is linear in z*. GetABCD builds the coefficients from the stiffener resistances, the
 * axial force, the plate-side lateral load and the tension-field term. Formula evaluates them at
 * the z component currently held in the loads. ContinuousStiffenerCheckCriterion also calls
 * GetABCD directly when it optimizes z*.
 */
using MELVENIX.Sesam.Sections;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection;
using System;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
    public class ContinuousStiffenerCheckSubCriterion1 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
    {
        #region Constructor

        /// Constructor
        public ContinuousStiffenerCheckSubCriterion1()
        {
            this.Reference = "Equation 6.72";
        }
        #endregion Constructor

        #region Public Methods

        public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
        {
            return (new CriterionResult(this, new Utilization(Formula(c), 1.0, this, c.Model.CapacityModelId)));
        }

        public static double Formula(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
        {
            // z* is read from the shared loads, where GetCriteriaResult may just have written the
            // plate-side optimum.
            var zStar = c.Loads.CrossSectionDistanceXyzStar[2];
            var (Ai, Bi, Ci, Di) = GetABCD(c);
            return ContinuousStiffenerCheckCriterion.ComputeUsageFactor(zStar, Ai, Bi, Ci, Di);
        }

        public static (double Ai, double Bi, double Ci, double Di) GetABCD(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
        {
            var resistanceStiffenerParameters = StiffenerCheck.ResistanceParametersStiffeners(c);
            var Nsd = c.Loads.Nsd;
            var NksRd = resistanceStiffenerParameters.NksRd;
            var NE = resistanceStiffenerParameters.NE;
            var Ms1Rd = resistanceStiffenerParameters.Ms1Rd;

            var independentProperties = StiffenerCheck.GetIndependentProperties(c);
            var shearResistance = StiffenerCheck.ResistanceStiffenedPanelToShear(c.Model, independentProperties);
            var VtauRd = shearResistance.TauRd;
            var VtauRdy = shearResistance.TauRdy;
            var VtauSd = c.Loads.TauSd;
            var StiffenerLength = c.Model.StiffenerLength;

            var TensionFieldParameter = UtilityStiffenerFormulas.TensionFieldParameter(c.Model.TensionField, VtauSd, VtauRd, VtauRdy);

            var designLateralLoadSerivceability = StiffenerCheck.GetDesignLateralLoad(c);
            // The moment is |q|·L²/12 with the sign of q dropped, e.g. q = 6 and L = 2 give 6·4/12
            // = 2.
            double MpStarEd1 = Math.Abs(designLateralLoadSerivceability.QSdPlateSide) * Math.Pow(StiffenerLength, 2) / 12;

            // With Nsd = 100 and NE = 400, lambda is 0.75, and with Ms1Rd = 50, AA = 1/37.5. If
            // Nsd equals NE, lambda is zero and AA becomes infinity in double arithmetic rather
            // than throwing.
            var lambda = 1 - Nsd / NE;
            var AA = 1 / (Ms1Rd * lambda);
            // Only the A term multiplies z*, so for positive Nsd·AA the usage factor falls as z*
            // grows.
            var Ai = -Nsd * AA;
            var Bi = 0d;
            var Ci = (Nsd / NksRd) + (MpStarEd1 * AA);
            var Di = TensionFieldParameter;

            return (Ai, Bi, Ci, Di);
        }
        #endregion Public Methods
    }
}
