/*
 * Groups the sub-criteria of the continuous stiffener check under one abstract base and keeps them
 * in fields that derived criterion classes can read. The constructor gets each sub-criterion
 * through Use<T>() and then registers two array-valued variables for the optimized neutral-axis
 * distances at the plate side and the stiffener side. Three static methods return the equation
 * references, split into plate-side, stiffener-side and other groups. Each call to these methods
 * builds a fresh list.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
    public abstract class ContinuousStiffenerCheckCriterionDefinition :
        StiffenerCheckCriterionScalarVariableDefinition
    {
        /// <summary>
        /// Euler sub-criterion; its Reference is "Equation 6.71 / 6.76", which is also the first
        /// entry of GetCriterionReferencesOther.
        /// </summary>
        private protected readonly ContinuousStiffenerCheckSubCriterionEuler criterionEuler;

        /// <summary>
        /// criterion2 to criterion4 carry the plate-side references 6.73 to 6.75, and criterion5 to
        /// criterion8 carry the stiffener-side references 6.77 to 6.80, matching the two reference
        /// lists below.
        /// </summary>
        private protected readonly ContinuousStiffenerCheckSubCriterion1 criterion1;
        private protected readonly ContinuousStiffenerCheckSubCriterion2 criterion2;
        private protected readonly ContinuousStiffenerCheckSubCriterion3 criterion3;
        private protected readonly ContinuousStiffenerCheckSubCriterion4 criterion4;
        private protected readonly ContinuousStiffenerCheckSubCriterion5 criterion5;
        private protected readonly ContinuousStiffenerCheckSubCriterion6 criterion6;
        private protected readonly ContinuousStiffenerCheckSubCriterion7 criterion7;
        private protected readonly ContinuousStiffenerCheckSubCriterion8 criterion8;

        private protected readonly PlateResistanceBetweenStiffenersCriterionSubCriterion1 criterion10;
        private protected readonly PlateResistanceBetweenStiffenersCriterionSubCriterion2 criterion11;
        private protected readonly StiffenerShearCheckCriterionSubCriterion1 criterion9;

        private protected readonly StiffenerLocalBucklingCriterionSubCriterion1 criterion13;
        private protected readonly StiffenerLocalBucklingCriterionSubCriterion2 criterion14;

        /// <summary>
        /// Returns a new list on each call, so a caller that adds or removes entries does not
        /// change what later callers receive.
        /// </summary>
        public static List<string> GetCriterionReferencesPlateSide()
        {
            return new([
                "Equation 6.72"
                , "Equation 6.73"
                , "Equation 6.74"
                , "Equation 6.75"
            ]);
        }

        public static List<string> GetCriterionReferencesStiffenerSide()
        {
            return new([
                "Equation 6.77"
                , "Equation 6.78"
                , "Equation 6.79"
                , "Equation 6.80"
            ]);
        }

        public static List<string> GetCriterionReferencesOther()
        {
            return new([
                "Equation 6.71 / 6.76"
                ,"Equation 6.83"
                ,"Equation 6.84"
                ,"Equation 6.86"

                ,"Equation 8.1"
                ,"Equation 8.2"
            ]);
        }

        /// <summary>
        /// Define some variables which are not defined in the data model files.
        /// </summary>
        protected ContinuousStiffenerCheckCriterionDefinition()
        {
            // Each Use<T>() result is stored in a readonly field, so these assignments must stay
            // in the constructor; derived classes reach the sub-criteria through these fields.
            criterion1 = Use<ContinuousStiffenerCheckSubCriterion1>();
            criterion2 = Use<ContinuousStiffenerCheckSubCriterion2>();
            criterion3 = Use<ContinuousStiffenerCheckSubCriterion3>();
            criterion4 = Use<ContinuousStiffenerCheckSubCriterion4>();
            criterion5 = Use<ContinuousStiffenerCheckSubCriterion5>();
            criterion6 = Use<ContinuousStiffenerCheckSubCriterion6>();
            criterion7 = Use<ContinuousStiffenerCheckSubCriterion7>();
            criterion8 = Use<ContinuousStiffenerCheckSubCriterion8>();

            criterion9 = Use<StiffenerShearCheckCriterionSubCriterion1>();
            criterion10 = Use<PlateResistanceBetweenStiffenersCriterionSubCriterion1>();
            criterion11 = Use<PlateResistanceBetweenStiffenersCriterionSubCriterion2>();
            criterion13 = Use<StiffenerLocalBucklingCriterionSubCriterion1>();
            criterion14 = Use<StiffenerLocalBucklingCriterionSubCriterion2>();
            criterionEuler = Use<ContinuousStiffenerCheckSubCriterionEuler>();

            // The registered variable name says ZStar while the property says XyzStar; anything
            // that looks the variable up by name must use the string given here, not the property
            // name.
            OptimizedCrossSectionDistanceXyzStarPlateSide = DefineObject<double[]>(
                "OptimizedCrossSectionDistanceZStarPlateSide",
                "The optimized distance from the neutral axis of the combined cross-section to the working point of the axial force at the plate side");

            OptimizedCrossSectionDistanceXyzStarStiffenerSide = DefineObject<double[]>(
                "OptimizedCrossSectionDistanceZStarStiffenerSide",
                "The optimized distance from the neutral axis of the combined cross-section to the working point of the axial force at the stiffener side");
        }

        /// <summary>
        /// Set once in the constructor from DefineObject&lt;double[]&gt;; it holds the variable
        /// definition, not the array values.
        /// </summary>
        public VariableDefinition OptimizedCrossSectionDistanceXyzStarPlateSide { get; }

        public VariableDefinition OptimizedCrossSectionDistanceXyzStarStiffenerSide { get; }
    }
}
