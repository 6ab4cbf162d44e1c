using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonMethods = MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection.CommonSectionMethods;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks
{
    /// <summary>
    /// Static helpers that turn stiffener check input into independent and dependent cross-section
    /// parameters, plus the torsional buckling strength.
    /// </summary>
    public static class CrossSectionCalculations
    {
        /// <summary>
        /// Compute dependent cross-section parameters from the json file schema
        /// </summary>
        /// <exception cref="Exception"></exception>
        public static DependentCrossSectionParameters ComputeDependentCrossSectionParametersFromJsonRepresentation(
            IndependentCrossSectionParameters sectionParametersIndependent,
            StiffenerCheckModel stiffenerCheckModel, StiffenerLoads stiffenerLoads, MELVENIX.Sesam.SifApi.DataTypes.SectionGeneralProperties generalSection)
        {
            // The combined section uses the effective widths Se1 and Se2 from the loads, not the
            // full spacings S1 and S2, so its properties depend on the current stress state.
            DependentCrossSectionParameters dependentCrossSectionParameters = CombinedCrossSectionComputer.Compute(
                stiffenerCheckModel.SectionType, stiffenerCheckModel.Section,
                 generalSection,
                stiffenerCheckModel.EngineeringTransformationEccentricityAndSectionOrientation.Eccentricity,
                stiffenerCheckModel.EngineeringTransformationEccentricityAndSectionOrientation.Orientation,
                stiffenerLoads.EffectivePlateGeometry.Se1, stiffenerLoads.EffectivePlateGeometry.Se2,
                stiffenerLoads.EffectivePlateGeometry.T1, stiffenerLoads.EffectivePlateGeometry.T2);

            // Check - both the plate and the stiffener cannot sit at the top of the combined, or effective, cross-section
            if (stiffenerCheckModel.EngineeringTransformationEccentricityAndSectionOrientation.ThePlateSitsAtTheTop &&
                dependentCrossSectionParameters.TopIsStiffenerSide)
            {
                // The model's orientation and the computed section disagree about which side is on
                // top; any later stress or modulus on that basis would refer to the wrong fibre,
                // so the capacity model is aborted.
                throw new SifApi.Core.SesamCoreUlsCapacityModelException("CrossSectionCalculations.Compute -- Both the plate and the stiffener sit at the top of the combined, or effective, cross-section which is an error. " +
                    RPC201References.Messages.AbortsCurrentCapacityModelB);
            }

            return dependentCrossSectionParameters;
        }

        /// <summary>
        /// Independent cross-section parameters passed explicitly. The stiffener section properties are extraced compared to the general method.
        /// </summary>
        /// <exception cref="SifApi.Core.SesamCoreUlsCapacityModelException"></exception>
        public static IndependentCrossSectionParameters ComputeIndependentCrossSectionParametersFromCapacityModel(
            StiffenerCheckModel stiffenerCheckModel,
            Sif.Json.SectionParametersIndependent section, SifApi.DataTypes.SectionGeneralProperties generalSection)
        {
            var sectionType = stiffenerCheckModel.SectionType;
            // Range test on the enum order: every value from FlatBar to LType counts as supported,
            // so inserting a new enum value between them silently admits it here.
            if ((sectionType >= Sif.Json.EntSectionTypes.Bar && sectionType <= Sif.Json.EntSectionTypes.L) ||
                sectionType == Sif.Json.EntSectionTypes.HP)
            {
                return ComputeIndependentCrossSectionParameters(stiffenerCheckModel, section, generalSection);
            }
            else throw new SifApi.Core.SesamCoreUlsCapacityModelException("CrossSectionCalculations.ComputeIndependentCrossSectionParametersFromCapacityModel -- Unsupported section type, the cross-section type = " + stiffenerCheckModel.SectionType.ToString());
        }

        /// <summary>
        /// Computes the section properties of a stiffener with and without the plate. The general section properties are extracted also. 
        /// </summary>
        /// <exception cref="SifApi.Core.SesamCoreUlsCapacityModelException"></exception>
        private static IndependentCrossSectionParameters ComputeIndependentCrossSectionParameters(StiffenerCheckModel stiffenerCheckModel,
            Sif.Json.SectionParametersIndependent section, SifApi.DataTypes.SectionGeneralProperties generalSection)
        {
            // Web and flange dimensions come from the standard parameters, so every section type
            // is read through the same names.
            CrossSection.StandardCrossSectionParameters standardCrossSectionParameters = new CrossSection.StandardCrossSectionParameters(
                    stiffenerCheckModel.SectionType, stiffenerCheckModel.Section);
            double stiffenerHeight = standardCrossSectionParameters.WebHeight;
            double stiffenerThickness = standardCrossSectionParameters.WebThickness;
            double stiffenerWidth = standardCrossSectionParameters.FlangeWidth;
            double flangeThickness = standardCrossSectionParameters.FlangeThickness;

            // Case 1 - section with plate
            double outstandingFlange = standardCrossSectionParameters.PlateOutstand;
            // Despite its name this is the web area, height times thickness; everything in the
            // general section area that is not web is taken as the stiffener part.
            double plateAreaEffective = stiffenerHeight * stiffenerThickness;
            // Example: a general area of 3000 mm2 with a 200 x 10 web gives 3000 - 2000 = 1000 mm2
            // for the remainder.
            double stiffenerAreaEffective = generalSection.Area - plateAreaEffective;
            // Adds the full plate area from the geometry to the stiffener's own area, so the total
            // is larger than the general section area alone.
            double crossSectionAreaEffective = stiffenerCheckModel.PlateGeometry.Area + plateAreaEffective + stiffenerAreaEffective;

            // Shear areas are (A)/(ky)-1 and (A)/(kz)-1
            double shearAreaY = generalSection.Sharz; // Calc. sec. 5.2 par. 550, taken as the reduced or effective shear area

            // First find the transformation from the mid of the plate to the stiffer and from the stiffener toe to the
            // inner edge of the plate. 
            double[] eccentricity = stiffenerCheckModel.EngineeringTransformationEccentricityAndSectionOrientation.Eccentricity;
            // The section moduli supply the section's own eccentricity in y, which is removed from
            // the model eccentricity before the shear centre distance is found.
            CommonMethods.SectionModuli sectionModuli = CommonMethods.ComputeSectionModuli(stiffenerCheckModel.SectionType, stiffenerCheckModel.Section);

            // Rotation to Local y positive direction 
            var eccentricityRelativeToTheStiffenerToeToInnerPlateEdge1 = eccentricity[1] + -sectionModuli.EngineeringSectionEccentricity.EccentricityY;
            // Rotation to Local z positive direction 
            var eccentricityRelativeToTheStiffenerToeToInnerPlateEdge2 = -eccentricity[2];

            // The shear centre is transformed to the plate mid (the shear centre is defined at the mid of the original independent section)
            (double, double) distanceFromTheShearCentreToThe =
                (eccentricityRelativeToTheStiffenerToeToInnerPlateEdge1, eccentricityRelativeToTheStiffenerToeToInnerPlateEdge2);
            (double, double) shearCentreToMidPlateTransformation =
                (stiffenerCheckModel.GeneralSection.Shceny, stiffenerCheckModel.GeneralSection.Shcenz);
            // Combines the toe-to-plate offset with the shear centre coordinates of the general
            // section to give the distance from the stiffener toe to the shear centre.
            double distanceFromStiffenerToeToTheShearCentre = CommonSectionMethods.ComputeDistanceFromTheStiffenerToeToTheShearCentre(
                distanceFromTheShearCentreToThe,
                shearCentreToMidPlateTransformation);

            // Polar moment of inertia
            double polarMomentOfInertiaIo = CommonSectionMethods.ComputePolarMomentOfInertia(
                stiffenerCheckModel.SectionType,
                section,
                generalSection);

            // This combined section uses the full spacings S1 and S2 with the real eccentricity;
            // only its InertiaMomentY is used.
            var dependentCrossSectionParameters = CombinedCrossSectionComputer.Compute(
                stiffenerCheckModel.SectionType,
                stiffenerCheckModel.Section,
                generalSection,
                stiffenerCheckModel.EngineeringTransformationEccentricityAndSectionOrientation.Eccentricity,
                stiffenerCheckModel.EngineeringTransformationEccentricityAndSectionOrientation.Orientation,
                stiffenerCheckModel.PlateGeometry.S1,
                stiffenerCheckModel.PlateGeometry.S2,
                stiffenerCheckModel.PlateGeometry.T1,
                stiffenerCheckModel.PlateGeometry.T2);

            // Zero eccentricity and zero plate widths and thicknesses leave the bare stiffener, so
            // the InertiaMomentZ taken from it does not include the plate.
            var dependentCrossSectionParametersIndependent = CombinedCrossSectionComputer.Compute(
                stiffenerCheckModel.SectionType,
                stiffenerCheckModel.Section,
                generalSection,
                new double[] { 0, 0, 0 },
                stiffenerCheckModel.EngineeringTransformationEccentricityAndSectionOrientation.Orientation,
                0, 0, 0, 0);

            CommonMethods.IorHSectionType iOrHSectionType = CommonMethods.GetIorHSectionType(
                stiffenerCheckModel.SectionType, stiffenerCheckModel.Section);

            // Returned independent cross-section parameters
            IndependentCrossSectionParameters independentCrossSectionParameters = new IndependentCrossSectionParameters(
                // Local x direction - normal stresses
                plateAreaEffective, // Area of the plate, independent
                stiffenerAreaEffective, // Area of the stiffener, independent
                crossSectionAreaEffective, // Effective area of the combined plate and stiffener cross-section
                dependentCrossSectionParametersIndependent.InertiaMomentZ, // independent of the area
                polarMomentOfInertiaIo,
                // Local y direction - normal stresses
                dependentCrossSectionParameters.InertiaMomentY, // Dependent on the plate area            
                generalSection.Ix, // The torsion moment of inertia, independent of the area
                distanceFromStiffenerToeToTheShearCentre,
                stiffenerWidth,
                stiffenerHeight,
                flangeThickness,
                stiffenerThickness,
                stiffenerCheckModel.SectionType,
                outstandingFlange
                , shearAreaY,
                iOrHSectionType
                );

            // This type of error is crucial and must give an exception. 
            List<string> errorMessages = independentCrossSectionParameters.CheckParameters();
            // Every invalid entry is listed in one exception so that all bad parameters are
            // reported together.
            if (errorMessages.Count > 0)
            {
                string errorMessage = "CrossSectionCalculations.ComputeIndependentCrossSectionParameters - Independent cross-section parameters are invalid: ";
                foreach (var item in errorMessages)
                {
                    // Items are joined with new lines, so the first item shares a line with the
                    // message heading.
                    errorMessage += item + Environment.NewLine;
                }
                throw new SifApi.Core.SesamCoreUlsCapacityModelException(errorMessage);
            }
            return independentCrossSectionParameters;
        }

        /// <summary>
        /// Computes the torsional buckling strength of the stiffener.
        /// Implementation of MELVENIX-RP-C201 Eqs. (5.11-10a) to (5.11-10c).
        /// crossSection - stiffener cross-section type
        /// E - the original steel modulus of elasticity [N/mm2]
        /// G - the original steel shear modulus of elasticity [N/mm2]
        /// beta - the Stiffeners ability to prevent rotation factor included in Eqs. (5.11-10a) to (5.11-10c)
        /// Iz - the moment of inertia of the stiffener's profile about the axis parallel to the plate [mm4]
        /// It - the torsional moment of the inertia of the stiffener's profile [mm4]
        /// Ipo - the polar moment of inertia of the stiffener's profile about the point where it connects to the plate [mm4]
        /// Af - the flange area of the stiffener's profile [mm2]
        /// tf - the flange thickness of the stiffener's profile [mm]
        /// Aw - the web area of the stiffener's profile [mm2]
        /// hw - the web height of the stiffener's profile [mm]
        /// tw - the web thickness of the stiffener's profile [mm]
        /// hs - the distance between the connection interface between the plate and the stiffener and the center of rotation of the stiffener's profile [mm]
        /// lt - distance between effective torsional supports of the stiffener in [mm] = length of unsupported plate perpendicular to the stiffener in RP-C201 sense
        /// </summary>
        public static double ComputeTorsionalElasticBucklingStrength(Sif.Json.EntSectionTypes crossSection, CommonMethods.IorHSectionType iOrHSectionType,
            double E, double G, double beta, double Iz, double It, double Ipo, double Af, double tf, double Aw, double hw,
            double tw, double hs, double checkLt)
        {
            // Copy of the section type; only the copy is changed, to choose a formula, and the
            // caller's value is kept.
            var section = crossSection;
            if ((crossSection == Sif.Json.EntSectionTypes.IorH || crossSection == Sif.Json.EntSectionTypes.HP) &&
                (iOrHSectionType == CommonMethods.IorHSectionType.NotAnIorHSection || iOrHSectionType == CommonMethods.IorHSectionType.SectionStandard))
            {
                section = Sif.Json.EntSectionTypes.L;
            }
            switch (section)
            {
                case Sif.Json.EntSectionTypes.Bar:
                    // Flat bar: (beta + 2(hw/lt)^2) G (tw/hw)^2. Example: beta 1, hw 200, lt 800,
                    // tw 10, G 80000 gives (1 + 0.125) * 80000 * 0.0025 = 225 N/mm2. lt must be
                    // non-zero.
                    return (beta + 2 *  Math.Pow(hw / checkLt, 2)) * G * Math.Pow(tw / hw, 2);
                case Sif.Json.EntSectionTypes.L:
                    // The first term is the torsional part, weighted by web and flange areas; the
                    // second is the Euler-type lateral flange term over (Aw/3 + Af) lt^2.
                    return beta * (Aw + Math.Pow(tf / tw, 2) * Af) / (Aw + 3 * Af) * G * Math.Pow(tw / hw, 2)
                        + Math.Pow(Math.PI, 2) * E * Iz / ((Aw / 3 + Af) * Math.Pow(checkLt, 2));
                // General formula using It/Ipo and hs^2 Iz/Ipo; Ipo must be non-zero or the result
                // is infinite or NaN.
                default: // H, T-section, T-section input as flat bar is already sorted out
                    return beta * G * It / Ipo + Math.Pow(Math.PI, 2) * (E * Math.Pow(hs, 2) * Iz) / (Ipo * Math.Pow(checkLt, 2));
            }
        }

        /// <summary>
        /// Compute Computes the section properties of a stiffener with and without the plate. The general section properties are extracted also.
        /// </summary>
        /// <exception cref="SifApi.Core.SesamCoreUlsCapacityModelException"></exception>
        public static IndependentCrossSectionParameters IndependentCrossSectionPropertiesCalculationsFromJsonRepresentationOld(
            Sif.Json.SectionParametersIndependent section, SifApi.DataTypes.SectionGeneralProperties generalSection,
            Sif.Json.EntSectionTypes sectionType, double t1, double t2, double s1, double s2) // s1 and s2 is the distance from the flange/stiffener to the plate edge measured along the plate
        {
            switch (sectionType)
            {
                case Sif.Json.EntSectionTypes.IorH: // Compute as T-section
                case Sif.Json.EntSectionTypes.HP:
                    // A section without a bottom flange (zero thickness) takes its top flange.
                    if (section.FlangeThicknessBottom > 0)
                    {
                        return IndependentCrossSectionPropertiesCalculationsOld(t1, t2, s1, s2, Sif.Json.EntSectionTypes.IorH,
                            section.Height - section.FlangeThicknessTop - section.FlangeThicknessBottom, section.WebThickness,
                            section.FlangeThicknessBottom, section.FlangeWidthBottom, 0, generalSection, (section.FlangeWidthBottom - section.WebThickness) / 2);
                    }
                    else if (section.FlangeThicknessTop >= 0)
                    {
                        return IndependentCrossSectionPropertiesCalculationsOld(t1, t2, s1, s2, Sif.Json.EntSectionTypes.IorH,
                            section.Height - section.FlangeThicknessTop - section.FlangeThicknessBottom, section.WebThickness,
                            section.FlangeThicknessTop, section.FlangeWidthTop, 0, generalSection, (section.FlangeWidthTop - section.WebThickness) / 2);
                    }
                    else
                    {
                        throw new SifApi.Core.SesamCoreUlsCapacityModelException("CrossSectionCalculations.IndependentCrossSectionPropertiesCalculationsFromJsonRepresentation -- " +
                            "Not a properly defined T-section.");
                    }
                case Sif.Json.EntSectionTypes.Bar:
                    return IndependentCrossSectionPropertiesCalculationsOld(t1, t2, s1, s2, Sif.Json.EntSectionTypes.Bar,
                        section.Height, section.Width, 0, 0, 0, generalSection, 0);
                case Sif.Json.EntSectionTypes.L:
                    return IndependentCrossSectionPropertiesCalculationsOld(t1, t2, s1, s2, Sif.Json.EntSectionTypes.L,
                        section.Height - section.FlangeThickness,
                        section.WebThickness, section.FlangeThickness, section.FlangeWidth, section.FlangeWidthBottomOffset,
                        generalSection, section.FlangeWidth - section.WebThickness);
                default:
                    throw new SifApi.Core.SesamCoreUlsCapacityModelException("CrossSectionCalculations.IndependentCrossSectionPropertiesCalculationsFromJsonRepresentation -- " +
                        "Unsupported section type, the cross-section type = " + sectionType.ToString());
            }
        }

        /// <summary>
        /// Input th, hw, tw, tf and b are independent values, all other properties are dependent values.
        /// See OBBEBEX-RP-C201 for a description of the input and output values.
        /// </summary>
        public static IndependentCrossSectionParameters IndependentCrossSectionPropertiesCalculationsOld(double t1, double t2, double s1, double s2,
            Sif.Json.EntSectionTypes crossSection, double hw, // the flat bar web height = section.Height
            double tw, // the flat bar web thickness
            double tf, // flange thickness
            double b, // the full flange width
            double ef, // the full flange width eccentricity with respect to the stiffener centre, 0 in the FlatBar/Type T case
            // (where normally the flange is undefined to 0) and where curved transitions are not taken into consideration
            MELVENIX.Sesam.SifApi.DataTypes.SectionGeneralProperties generalSection, double outstandingFlange)
        {
            // Compute the section properties with and without the plate
            int numberOfWebs = 1;
            // Only Box has two webs, which doubles the web area.
            if (crossSection == Sif.Json.EntSectionTypes.Box)
            {
                numberOfWebs = 2;
            }
            double plateAreaEffective = (numberOfWebs * hw * tw); // the web or stiffener area
            double stiffenerAreaEffective = (b * tf); // the stiffener flange area
            double crossSectionAreaEffective = UtilityStiffenerFormulas.PlateAndStiffenerCrossSectionalArea(s1, s2, t1, t2, plateAreaEffective, generalSection.Area - plateAreaEffective);
            // The shear area value Sharz is passed through as a distance to the shear centre, and
            // its output position differs from the one used by the newer method.
            double distanceFromStiffenerToeToTheShearCentre = generalSection.Sharz; 
            double distanceFromShearCentreToPlateNeutralAxis = 0; // Should be calculated when the cross-section is eccentric, but all stiffeners are concentric
            // [Areal moment of inertia] I_y,z = sum (I_y,z,i + A_i y_zbar,i)
            // All terms are in [mm4], I_y,z,i areal moment of inertia of the i subsection, A_i is the area of the i subsection,
            // and y_zbar,i is the distance from the y,z axis to the i subsection center of gravity
            double inertiaMomentY = generalSection.Ix;
            double inertiaMomentZ = generalSection.Iz;
            // This overwrites the flange area b*tf with the general area less the web, so any part
            // of the section that is not web counts as flange.
            stiffenerAreaEffective = generalSection.Area - plateAreaEffective;
            // Moments of the web, the flange at hw + tf/2 and the eccentric flange, taken about
            // the plate interface; the ef +/- b/2 cubes give the flange's offset moment.
            double inertiaMomentZUpper = tw * Math.Pow(hw, 3) / 3 +
                tf * Math.Pow(hw + tf / 2, 2) * b +
                tf / 3 * (Math.Pow(ef + b / 2, 3) - Math.Pow(ef - b / 2, 3)) +  // hw.tw has no eccentricity
                b * Math.Pow(tf, 3) / 12 +
                hw * Math.Pow(tw, 3) / 12;
            // ---------------------------------------------------
            double distanceFromStiffenerToeToTheNeutralAxis = (stiffenerAreaEffective * tf * 0.5 + // Stiffener flange
                plateAreaEffective * (0.5 * hw + tf) +
                0.5 * s1 * t1 * (0.5 * t1 + hw + tf) +
                0.5 * s2 * t2 * (0.5 * t2 + hw + tf)) / crossSectionAreaEffective;
            // Measured from the mid-plane of the thicker plate, so with unequal t1 and t2 the
            // thinner plate is placed as if it were the thicker one.
            double distanceFromPlateMidToTheNeutralAxis = 0.5 * Math.Max(t1, t2) + hw + tf - distanceFromStiffenerToeToTheNeutralAxis;
            // Parallel axis sum: the own-inertia terms over 12, then each part's area times the
            // square of its distance to the neutral axis; only half of each spacing is counted.
            double inertiaMomentZLower = (stiffenerAreaEffective * Math.Pow(tf, 2) + // Stiffener flange
                // no eccentricity w.r.t. stiffener
                plateAreaEffective * Math.Pow(hw, 2) + // Web area
                0.5 * (s1 * Math.Pow(t1, 3) + s2 * Math.Pow(t2, 3))) / 12 +
                stiffenerAreaEffective * Math.Pow(distanceFromStiffenerToeToTheNeutralAxis - 0.5 * tf, 2) + // Stiffener flange
                plateAreaEffective * Math.Pow(distanceFromStiffenerToeToTheNeutralAxis - 0.5 * hw - tf, 2) + // Web area
                0.5 * (s1 * t1 + s2 * t2) * Math.Pow(distanceFromPlateMidToTheNeutralAxis, 2); // Plate only, no stiffener eccentricity, i.e. h = 0  
            // ---------------------------------------------------

            IndependentCrossSectionParameters sectionParametersIndependent =
                new IndependentCrossSectionParameters(
                    plateAreaEffective, // Area of the plate, independent
                    stiffenerAreaEffective, // Area of the stiffener, independent
                    crossSectionAreaEffective, // Effective area of the combined plate and stiffener cross-section
                    inertiaMomentZ, // independent of the area
                    inertiaMomentZUpper,
                    inertiaMomentZLower, // Dependent on the plate area
                    inertiaMomentY, // The torsion moment of inertia, independent of the area
                    distanceFromShearCentreToPlateNeutralAxis,// distanceFromShearCentreToPlateNeutralAxis
                    b,
                    hw,
                    tf,
                    tw,
                    crossSection,
                    outstandingFlange,
                    distanceFromStiffenerToeToTheShearCentre,
                    CommonMethods.IorHSectionType.NotAnIorHSection
                    );
            return sectionParametersIndependent;
        }
    }
}
