/*
 * Gives stiffener cross-section checks one entry point for section geometry and properties,
 * whichever section shape is in use. Most public methods take an EntSectionTypes value and forward
 * the SectionParametersIndependent input to the matching per-shape Methods class. Anything that
 * has no case throws SesamCoreUlsCapacityModelException. The small readonly structs carry what
 * ComputeSectionModuli returns: moduli, extreme-fibre distances, eccentricities, symmetry flags
 * and a simplified-section hint. ComputePolarMomentOfInertia combines those eccentricities with
 * area and inertias from a SectionGeneralProperties record. The remaining helpers clamp optional
 * dimensions to zero, copy parameter sets, rotate the inertia tensor, and build, fill or compare
 * SectionGeneralProperties records.
 */
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Sections;
namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection
{
    /// <summary>
    /// Stateless: every member is static, and the dispatchers share one convention. The switch
    /// picks the Methods class by section type, and the default branch throws with the dispatcher's
    /// own name and the offending type in the message. Which types a dispatcher accepts differs
    /// from method to method, so check each switch before adding a shape.
    /// </summary>
    public static class CommonSectionMethods
    {
        public const double SymmetryTolerance = 1E-6;

        //---------------------------------------------------------------------------------------------------------------
        public enum IorHSectionType
        {
            /// <summary>
            /// SectionLower is pinned to 0, so an uninitialised or default IorHSectionType reads as
            /// SectionLower, not as NotAnIorHSection.
            /// </summary>
            SectionLower = 0,
            SectionUpper,
            SectionStandard,
            NotAnIorHSection
        }

        //------------------------------------------------------------------------------
        public static IorHSectionType GetIorHSectionType(EntSectionTypes sectionType, SectionParametersIndependent spi)
        {
            // Starting from NotAnIorHSection means every type other than IorH and
            // UnsymmetricalIorH returns this value instead of throwing, unlike the dispatchers
            // below.
            IorHSectionType retVal = IorHSectionType.NotAnIorHSection;

            if (sectionType == EntSectionTypes.IorH)
                retVal = MethodsIorH.GetIorHSectionType(spi);
            else if (sectionType == EntSectionTypes.UnsymmetricalIorH)
                retVal = MethodsUnsymmetricalIorH.GetIorHSectionType(spi);

            return retVal;
        }

        //------------------------------------------------------------------------------
        public static double GetFlangeThickness(EntSectionTypes sectionType, SectionParametersIndependent spi)
        {
            // Eight shapes are accepted here. Pipe has no case, so it reaches the default branch
            // and throws, even though ComputeSectionModuli and ComputeGeneralSectionParameters
            // accept it.
            switch (sectionType)
            {
                case EntSectionTypes.Bar:              return MethodsBar.GetFlangeThickness(spi);
                case EntSectionTypes.Box:              return MethodsBox.GetFlangeThickness(spi);
                case EntSectionTypes.BoxedPlateGirder:   return MethodsBoxedPlateGirder.GetFlangeThickness(spi);
                case EntSectionTypes.Channel:          return MethodsChannel.GetFlangeThickness(spi);
                case EntSectionTypes.DoubleWebPlateGirder:    return MethodsDoubleWebPlateGirder.GetFlangeThickness(spi);
                case EntSectionTypes.IorH:             return MethodsIorH.GetFlangeThickness(spi);
                case EntSectionTypes.L:                return MethodsL.GetFlangeThickness(spi);
                case EntSectionTypes.UnsymmetricalIorH:      return MethodsUnsymmetricalIorH.GetFlangeThickness(spi);
                // The message carries the method name and the enum text, for example "...
                // cross-section type = Pipe", which tells the caller which dispatcher refused
                // which shape.
                default: throw new SesamCoreUlsCapacityModelException("CommonSectionMethods.GetFlangeThickness -- Unsupported section type, the cross-section type = " + sectionType.ToString());
            }
        }

        //------------------------------------------------------------------------------
        public static double GetFlangeWidth(EntSectionTypes sectionType, SectionParametersIndependent spi)
        {
            // Same eight shapes as GetFlangeThickness, so a type that passes one of these
            // dimension getters passes the others too.
            switch (sectionType)
            {
                case EntSectionTypes.Bar:            return MethodsBar.GetFlangeWidth(spi);
                case EntSectionTypes.Box:            return MethodsBox.GetFlangeWidth(spi);
                case EntSectionTypes.BoxedPlateGirder: return MethodsBoxedPlateGirder.GetFlangeWidth(spi);
                case EntSectionTypes.Channel:        return MethodsChannel.GetFlangeWidth(spi);
                case EntSectionTypes.DoubleWebPlateGirder:  return MethodsDoubleWebPlateGirder.GetFlangeWidth(spi);
                case EntSectionTypes.IorH:           return MethodsIorH.GetFlangeWidth(spi);
                case EntSectionTypes.L:              return MethodsL.GetFlangeWidth(spi);
                case EntSectionTypes.UnsymmetricalIorH:    return MethodsUnsymmetricalIorH.GetFlangeWidth(spi);
                default: throw new SesamCoreUlsCapacityModelException("CommonSectionMethods.GetFlangeWidth -- Unsupported section type, the cross-section type = " + sectionType.ToString());
            }
        }

        //------------------------------------------------------------------------------
        public static double GetWebHeight(EntSectionTypes sectionType, SectionParametersIndependent spi)
        {
            // Same eight-shape set as the other dimension getters; Pipe throws here as well.
            switch (sectionType)
            {
                case EntSectionTypes.Bar:            return MethodsBar.GetWebHeight(spi);
                case EntSectionTypes.Box:            return MethodsBox.GetWebHeight(spi);
                case EntSectionTypes.BoxedPlateGirder: return MethodsBoxedPlateGirder.GetWebHeight(spi);
                case EntSectionTypes.Channel:        return MethodsChannel.GetWebHeight(spi);
                case EntSectionTypes.DoubleWebPlateGirder:  return MethodsDoubleWebPlateGirder.GetWebHeight(spi);
                case EntSectionTypes.IorH:           return MethodsIorH.GetWebHeight(spi);
                case EntSectionTypes.L:              return MethodsL.GetWebHeight(spi);
                case EntSectionTypes.UnsymmetricalIorH:    return MethodsUnsymmetricalIorH.GetWebHeight(spi);
                default: throw new SesamCoreUlsCapacityModelException("CommonSectionMethods.GetWebHeight -- Unsupported section type, the cross-section type = " + sectionType.ToString());
            }
        }

        //------------------------------------------------------------------------------
        public static double GetWebThickness(EntSectionTypes sectionType, SectionParametersIndependent spi)
        {
            // Same eight-shape set as the other dimension getters, but the per-shape call is not
            // uniform, as shown below.
            switch (sectionType)
            {
                // Bar is the only case that is given a second argument, the string
                // "GetWebThickness", which matches this dispatcher's name.
                case EntSectionTypes.Bar:            return MethodsBar.GetWebThickness(spi, "GetWebThickness");
                case EntSectionTypes.Box:            return MethodsBox.GetWebThickness(spi);
                case EntSectionTypes.BoxedPlateGirder: return MethodsBoxedPlateGirder.GetWebThickness(spi);
                case EntSectionTypes.Channel:        return MethodsChannel.GetWebThickness(spi);
                case EntSectionTypes.DoubleWebPlateGirder:  return MethodsDoubleWebPlateGirder.GetWebThickness(spi);
                case EntSectionTypes.IorH:           return MethodsIorH.GetWebThickness(spi);
                case EntSectionTypes.L:              return MethodsL.GetWebThickness(spi);
                case EntSectionTypes.UnsymmetricalIorH:    return MethodsUnsymmetricalIorH.GetWebThickness(spi);
                default: throw new SesamCoreUlsCapacityModelException("CommonSectionMethods.GetWebThickness -- Unsupported section type, the cross-section type = " + sectionType.ToString());
            }
        }

        //------------------------------------------------------------------------------
        public static double GetPlateOutstand(EntSectionTypes sectionType, SectionParametersIndependent spi)
        {
            // Same eight-shape set; a Pipe section throws here just as in the other dimension
            // getters.
            switch (sectionType)
            {
                case EntSectionTypes.Bar:            return MethodsBar.GetPlateOutstand(spi);
                case EntSectionTypes.Box:            return MethodsBox.GetPlateOutstand(spi);
                case EntSectionTypes.BoxedPlateGirder: return MethodsBoxedPlateGirder.GetPlateOutstand(spi);
                case EntSectionTypes.Channel:        return MethodsChannel.GetPlateOutstand(spi);
                case EntSectionTypes.DoubleWebPlateGirder:  return MethodsDoubleWebPlateGirder.GetPlateOutstand(spi);
                case EntSectionTypes.IorH:           return MethodsIorH.GetPlateOutstand(spi);
                case EntSectionTypes.L:              return MethodsL.GetPlateOutstand(spi);
                case EntSectionTypes.UnsymmetricalIorH:    return MethodsUnsymmetricalIorH.GetPlateOutstand(spi);
                default: throw new SesamCoreUlsCapacityModelException("CommonSectionMethods.GetPlateOutstand -- Unsupported section type, the cross-section type = " + sectionType.ToString());
            }
        }

        //---------------------------------------------------------------------------------------------------------------
        public static double ComputeDistanceFromTheStiffenerToeToTheShearCentre
            (
                (double cenYValue, double cenZValue) shearCentreYZCoordinates, 
                (double conYValue, double conZValue) connectionPointYZCoordinates
            )
        {
            // Straight-line distance between the two points in the Y–Z plane. For a shear centre
            // at (0, 0) and a connection point at (3, 4): sqrt(3² + 4²) = 5. The result is never
            // negative, and it is 0 when the points coincide.
            return Math.Sqrt
                (
                    Math.Pow(connectionPointYZCoordinates.conYValue - shearCentreYZCoordinates.cenYValue, 2) + 
                    Math.Pow(connectionPointYZCoordinates.conZValue - shearCentreYZCoordinates.cenZValue, 2)
                );
        }

        //---------------------------------------------------------------------------------------------------------------
        public readonly struct SectionSymmetry
        {
            /// <summary>
            /// Both flags default to false, so a default or parameterless SectionSymmetry means
            /// "symmetric about neither axis".
            /// </summary>
            public SectionSymmetry(bool isSymmetricAboutY = false, bool isSymmetricAboutZ = false)
            {
                IsSymmetricAboutY = isSymmetricAboutY;
                IsSymmetricAboutZ = isSymmetricAboutZ;
            }

            public bool IsSymmetricAboutY { get; }
            public bool IsSymmetricAboutZ { get; }
        }

        //---------------------------------------------------------------------------------------------------------------
        public enum SlenderBarOrTSection
        {
            /// <summary>
            /// NotSlenderBarOrTSection is pinned to 0, so a default SimplifiedSection reports it
            /// without any constructor call.
            /// </summary>
            NotSlenderBarOrTSection = 0,
            SlenderBarSection,
            TSectionZSymmetricUpper,
            TSectionZSymmetricLower
        }

        //---------------------------------------------------------------------------------------------------------------
        public readonly struct SimplifiedSection
        {
            public SimplifiedSection(SlenderBarOrTSection simplifiedSectionType, SectionParametersIndependent inputToSectionIorH)
            {
                SimplifiedSectionType = simplifiedSectionType;
                // When the type is NotSlenderBarOrTSection, the passed parameters are dropped and
                // a freshly constructed, empty parameter set is stored. Only the three simplified
                // types keep the caller's input.
                InputToSectionIorH = SimplifiedSectionType == SlenderBarOrTSection.NotSlenderBarOrTSection ? 
                    new SectionParametersIndependent() : inputToSectionIorH;
            }

            /// <summary>
            /// A default SimplifiedSection, such as the one SectionModuli takes by default, skips
            /// the constructor. It therefore holds the default value of
            /// SectionParametersIndependent, not the newly constructed instance the constructor
            /// would store.
            /// </summary>
            public SlenderBarOrTSection SimplifiedSectionType { get; }
            public SectionParametersIndependent InputToSectionIorH { get; }
        }

        //---------------------------------------------------------------------------------------------------------------
        public readonly struct SectionEccentricity
        {
            /// <summary>
            /// Three separate eccentricities: one in Y and separate top and bottom values in Z.
            /// ComputePolarMomentOfInertia reads only EccentricityY and EccentricityZt.
            /// </summary>
            public SectionEccentricity(double eccentricityY, double eccentricityZt, double eccentricityZb)
            {
                EccentricityY = eccentricityY;
                EccentricityZt = eccentricityZt;
                EccentricityZb = eccentricityZb;
            }

            public double EccentricityY { get; }
            public double EccentricityZt { get; }
            public double EccentricityZb { get; }
        }

        //---------------------------------------------------------------------------------------------------------------
        public readonly struct SectionModuli
        {
            /// <summary>
            /// The first eight values are required. The four corner distances yLt, yRt, yLb and yRb
            /// default to 0. The three nested structs default to all-zero eccentricities, symmetric
            /// about neither axis, and NotSlenderBarOrTSection with a default parameter set.
            /// </summary>
            public SectionModuli(
                double wyL, double wyR, double wzt, double wzb, double yL, double yR, double zt, double zb,
                double yLt = 0, double yRt = 0, double yLb = 0, double yRb = 0,
                SectionEccentricity engineeringSectionEccentricity = new SectionEccentricity(),
                SectionSymmetry engineeringSectionSymmetry = new SectionSymmetry(),
                SimplifiedSection engineeringSimplifiedSection = new SimplifiedSection()
                )
            {
                WyL      = wyL;
                WyR      = wyR;
                Wzt      = wzt;
                Wzb      = wzb;
                YL       = yL;
                YR       = yR;
                Zt       = zt;
                Zb       = zb;
                YLt      = yLt;
                YRt      = yRt;
                YLb      = yLb;
                YRb      = yRb;
                EngineeringSectionEccentricity = engineeringSectionEccentricity;
                EngineeringSectionSymmetry = engineeringSectionSymmetry;
                EngineeringSimplifiedSection = engineeringSimplifiedSection;
            }

            /// <summary>
            /// Each getter returns exactly the constructor argument of the same name. The struct is
            /// readonly, so the values cannot change after construction; a different result needs a
            /// new SectionModuli.
            /// </summary>
            public double WyL                                               { get; }
            public double WyR                                               { get; }
            public double Wzt                                               { get; }
            public double Wzb                                               { get; }
            public double YL                                                { get; }
            public double YR                                                { get; }
            public double Zt                                                { get; }
            public double Zb                                                { get; }
            public double YLt                                               { get; }
            public double YRt                                               { get; }
            public double YLb                                               { get; }
            public double YRb                                               { get; }
            public SectionEccentricity EngineeringSectionEccentricity       { get; }
            public SectionSymmetry EngineeringSectionSymmetry               { get; }
            public SimplifiedSection EngineeringSimplifiedSection           { get; }
        }

        //------------------------------------------------------------------------------
        public static SectionModuli ComputeSectionModuli(EntSectionTypes sectionType, SectionParametersIndependent spi)
        {
            // Nine shapes are accepted here, Pipe included, which is one more than the dimension
            // getters above.
            switch (sectionType)
            {
                case EntSectionTypes.Bar:                
                    return MethodsBar.ComputeSectionModuli(spi);
                case EntSectionTypes.Box:
                    return MethodsBox.ComputeSectionModuli(spi);
                case EntSectionTypes.BoxedPlateGirder:     
                    return MethodsBoxedPlateGirder.ComputeSectionModuli(spi);
                case EntSectionTypes.Channel:
                    return MethodsChannel.ComputeSectionModuli(spi);
                case EntSectionTypes.DoubleWebPlateGirder:
                    return MethodsDoubleWebPlateGirder.ComputeSectionModuli(spi);
                case EntSectionTypes.IorH:               
                    return MethodsIorH.ComputeSectionModuli(spi);
                case EntSectionTypes.L:      
                    return MethodsL.ComputeSectionModuli(spi);
                // Pipe is reachable here and in ComputeGeneralSectionParameters only; the flange,
                // web and outstand getters reject it.
                case EntSectionTypes.Pipe:               
                    return MethodsPipe.ComputeSectionModuli(spi);
                case EntSectionTypes.UnsymmetricalIorH:      
                    return MethodsUnsymmetricalIorH.ComputeSectionModuli(spi);
                default: throw new SesamCoreUlsCapacityModelException("CommonSectionMethods.ComputeSectionModuli -- Unsupported section type, the cross-section type = " + sectionType.ToString());
            }
        }

        //------------------------------------------------------------------------------
        #region GeneralSectionParameters and PolarMomentOfInertia method
        //------------------------------------------------------------------------------
        public static Section ComputeGeneralSectionParameters(SectionParametersIndependent spi, EntSectionTypes sectionType)
        {
            // The parameters come in the reverse order to the other dispatchers: the
            // SectionParametersIndependent first, then the type. The accepted set is the same nine
            // shapes as ComputeSectionModuli.
            switch (sectionType)
            {
                case EntSectionTypes.Bar:            return MethodsBar.ComputeGeneralSection(spi);
                case EntSectionTypes.Box:            return MethodsBox.ComputeGeneralSection(spi);
                case EntSectionTypes.BoxedPlateGirder: return MethodsBoxedPlateGirder.ComputeGeneralSection(spi);
                case EntSectionTypes.Channel:        return MethodsChannel.ComputeGeneralSection(spi);
                case EntSectionTypes.DoubleWebPlateGirder:  return MethodsDoubleWebPlateGirder.ComputeGeneralSection(spi);
                case EntSectionTypes.IorH:           return MethodsIorH.ComputeGeneralSection(spi);
                case EntSectionTypes.L:              return MethodsL.ComputeGeneralSection(spi);
                case EntSectionTypes.Pipe:           return MethodsPipe.ComputeGeneralSection(spi);
                case EntSectionTypes.UnsymmetricalIorH:    return MethodsUnsymmetricalIorH.ComputeGeneralSection(spi);
                default:                                    throw new SesamCoreUlsCapacityModelException(
                    "CommonSectionMethods.ComputeGeneralSectionParameters -- Unsupported section type, the cross-section type = " + sectionType.ToString());
            }
        }

        //------------------------------------------------------------------------------
        public static double ComputePolarMomentOfInertia
            (
                EntSectionTypes sectionType, 
                SectionParametersIndependent section,
                SectionGeneralProperties generalSection
            )
        {
            // Section moduli are computed here only to read EngineeringSectionEccentricity, so any
            // type that ComputeSectionModuli rejects throws at this point. The eccentricities come
            // from section, while Iy, Iz and Area come from generalSection, so the caller must
            // pass two descriptions of the same cross-section.
            var moduli = ComputeSectionModuli(sectionType, section);
            // Returns Iy + Iz + (ey² + ezt²) · A, using the Y eccentricity and the top Z eccentricity only;
            // EccentricityZb does not enter. For example, ey = 0.1, ezt = 0.2 and A = 0.01 give
            // Iy + Iz + (0.01 + 0.04) · 0.01 = Iy + Iz + 5e-4.
            return generalSection.Iy + generalSection.Iz +
                   (Math.Pow(moduli.EngineeringSectionEccentricity.EccentricityY, 2) + 
                    Math.Pow(moduli.EngineeringSectionEccentricity.EccentricityZt, 2)) * generalSection.Area;
        }
        #endregion

        //------------------------------------------------------------------------------
        #region Compute rotated geometric  methods (for computing section props in rotated axes)
        //------------------------------------------------------------------------------
        public static double[] ComputeRotatedSectionProperties(
            double cosTheta, double sinTheta, SectionGeneralProperties generalSection)
        {
            // T is a 2×2 matrix stored as a flat array row by row: [cos, −sin; sin, cos]. The sine
            // and cosine are used exactly as given; nothing checks that cos² + sin² = 1.
            var T = new[] { cosTheta, -sinTheta, sinTheta, cosTheta };
            var I = new[] { generalSection.Iy, generalSection.Iyz, generalSection.Iyz, generalSection.Iz };
            // The 2 is the matrix dimension that MatVecOps uses to read the flat four-element
            // arrays T and I.
            var J = MatVecOps.MatrixMultiplyPrePostTrans(2, T, I);
            // Takes the two diagonal entries, J[0] and J[3], and one off-diagonal entry, J[1].
            // They are returned in the slots that Iy, Iz and Iyz occupy in I: {J[0], J[3], J[1]}.
            return new[] { J[0], J[3], J[1] };
        }
        #endregion

        //------------------------------------------------------------------------------
        #region GetFlangeWidthTopOffset, GetFlangeWidthBottomOffset, GetFilletRadius and GetFilletRadiusInner methods
        //------------------------------------------------------------------------------
        public static double GetFlangeWidthTopOffset(SectionParametersIndependent spi)
        {
            // Only a strictly positive offset passes through; zero, negative or unset values
            // become 0. For example, −2 gives 0 and 3.5 gives 3.5.
            double retVal = 0;

            if (spi.FlangeWidthTopOffset > 0)
                retVal = spi.FlangeWidthTopOffset;

            return retVal;
        }

        //------------------------------------------------------------------------------
        public static double GetFlangeWidthBottomOffset(SectionParametersIndependent spi)
        {
            // Same clamp for the bottom offset: a value above 0 is returned, and anything else
            // becomes 0.
            double retVal = 0;

            if (spi.FlangeWidthBottomOffset > 0)
                retVal = spi.FlangeWidthBottomOffset;

            return retVal;
        }

        //------------------------------------------------------------------------------
        public static double GetFilletRadius(SectionParametersIndependent spi)
        {
            // Same clamp applied to FilletRadius, so callers get 0 instead of a negative or unset
            // radius.
            double retVal = 0;

            if (spi.FilletRadius > 0)
                retVal = spi.FilletRadius;

            return retVal;
        }

        //------------------------------------------------------------------------------
        public static double GetFilletRadiusInner(SectionParametersIndependent spi)
        {
            double retVal = 0;

            // The gate is FilletRadius, not FilletRadiusInner. With FilletRadius = 5 and
            // FilletRadiusInner = −1 the result is −1; with FilletRadius = 0 the result is 0
            // whatever FilletRadiusInner holds.
            if (spi.FilletRadius > 0)
                retVal = spi.FilletRadiusInner;

            return retVal;
        }
        #endregion

        //---------------------------------------------------------------------------------------------------------------
        public static SectionParametersIndependent GetSectionParametersIndependent(SectionParametersIndependent spi)
        {
            // Builds a new object from the eighteen properties listed. Any property of
            // SectionParametersIndependent not named here keeps the new instance's default instead
            // of the source value.
            return new SectionParametersIndependent
            {
                WebOrientation          = spi.WebOrientation,
                FilletRadius            = spi.FilletRadius,
                FilletRadiusInner       = spi.FilletRadiusInner,
                FlangeThickness         = spi.FlangeThickness,
                FlangeThicknessBottom   = spi.FlangeThicknessBottom,
                FlangeThicknessTop      = spi.FlangeThicknessTop,
                FlangeWidth             = spi.FlangeWidth,
                FlangeWidthBottom       = spi.FlangeWidthBottom,
                FlangeWidthBottomOffset = spi.FlangeWidthBottomOffset,
                FlangeWidthTop          = spi.FlangeWidthTop,
                FlangeWidthTopOffset    = spi.FlangeWidthTopOffset,
                Height                  = spi.Height,
                OuterDiameter           = spi.OuterDiameter,
                OuterWebThickness       = spi.OuterWebThickness,
                Thickness               = spi.Thickness,
                WebSpacing              = spi.WebSpacing,
                WebThickness            = spi.WebThickness,
                Width                   = spi.Width
            };
        }

        //------------------------------------------------------------------------------
        #region Methods that return SectionGeneralProperties instance 
        //------------------------------------------------------------------------------
        public static SectionGeneralProperties GetSectionGeneralParameters()                            
        {
            // Every field, Comp and Fabr included, is set to 0. This gives a neutral starting
            // record or baseline for CompareSectionGeneralParameters.
            return new SectionGeneralProperties
            {
                Comp = 0,
                Area = 0, Ix = 0, Iy = 0, Iz = 0, Iyz = 0, Wxmin = 0, Wymin = 0, Wzmin = 0,
                Shary = 0, Sharz = 0, Shceny = 0, Shcenz = 0, Sy = 0, Sz = 0, Wpy = 0, Wpz = 0,
                Fabr = 0
            };
        }

        //------------------------------------------------------------------------------
        public static SectionGeneralProperties GetSectionGeneralParameters(SectionGeneral generalSectionMofa) 
        {
            // Copies sixteen values through the getters of generalSectionMofa. Comp and Fabr are
            // fixed at 0 rather than read from the source, so they always agree with a record from
            // the parameterless overload.
            return new SectionGeneralProperties
            {
                Comp = 0,
                Area = generalSectionMofa.GetArea(), Ix = generalSectionMofa.GetIx(), Iy = generalSectionMofa.GetIy(), Iz = generalSectionMofa.GetIz(), Iyz = generalSectionMofa.GetIyz(),
                Wxmin = generalSectionMofa.GetWxmin(), Wymin = generalSectionMofa.GetWymin(), Wzmin = generalSectionMofa.GetWzmin(),
                Shary = generalSectionMofa.GetShary(), Sharz = generalSectionMofa.GetSharz(),
                Shceny = generalSectionMofa.GetShceny(), Shcenz = generalSectionMofa.GetShcenz(),
                Sy = generalSectionMofa.GetSy(), Sz = generalSectionMofa.GetSz(),
                Wpy = generalSectionMofa.GetWpy(), Wpz = generalSectionMofa.GetWpz(),
                Fabr = 0
            };
        }
        #endregion

        //------------------------------------------------------------------------------
        #region CompareSectionGeneralParameters method
        //------------------------------------------------------------------------------
        public static List<string> CompareSectionGeneralParameters(SectionGeneralProperties section1, SectionGeneralProperties section2,
                                                                   double tolerance)
        {
            // Collects the names of the fields whose values differ by more than the tolerance. The
            // names are added in the fixed order of the checks below.
            var retVal = new List<string>();

            // The test is strict: a difference exactly equal to the tolerance is not reported.
            // With tolerance 1e-6, Area values of 1.0 and 1.000002 differ by 2e-6, so "Area" is
            // added. ToString with InvariantCulture on a string literal returns that same text.
            if (Math.Abs(section1.Comp - section2.Comp) > tolerance)     retVal.Add("Comp".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Area - section2.Area) > tolerance)     retVal.Add("Area".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Ix - section2.Ix) > tolerance)         retVal.Add("Ix".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Iy - section2.Iy) > tolerance)         retVal.Add("Iy".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Iz - section2.Iz) > tolerance)         retVal.Add("Iz".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Iyz - section2.Iyz) > tolerance)       retVal.Add("Iyz".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Wxmin - section2.Wxmin) > tolerance)   retVal.Add("Wxmin".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Wymin - section2.Wymin) > tolerance)   retVal.Add("Wymin".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Wzmin - section2.Wzmin) > tolerance)   retVal.Add("Wzmin".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Shary - section2.Shary) > tolerance)   retVal.Add("Shary".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Sharz - section2.Sharz) > tolerance)   retVal.Add("Sharz".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Shceny - section2.Shceny) > tolerance) retVal.Add("Shceny".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Shcenz - section2.Shcenz) > tolerance) retVal.Add("Shcenz".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Sy - section2.Sy) > tolerance)         retVal.Add("Sy".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Sz - section2.Sz) > tolerance)         retVal.Add("Sz".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Wpy - section2.Wpy) > tolerance)       retVal.Add("Wpy".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Wpz - section2.Wpz) > tolerance)       retVal.Add("Wpz".ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Math.Abs(section1.Fabr - section2.Fabr) > tolerance)     retVal.Add("Fabr".ToString(System.Globalization.CultureInfo.InvariantCulture));

            // An empty list means all eighteen fields agree within the tolerance. Otherwise the
            // list holds each mismatching field name once.
            return retVal;
        }
        #endregion
    }
}
