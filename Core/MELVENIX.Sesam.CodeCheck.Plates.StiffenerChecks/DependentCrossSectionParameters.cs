/*
 * Holds the parameters of the combined plate and stiffener cross-section as an immutable value,
 * set once through one of two constructors and then only read. CrossSectionCalculations reads
 * TopIsStiffenerSide to reject a section where the plate is also flagged at the top, and reads
 * InertiaMomentY and InertiaMomentZ when it builds the independent parameters. CheckParameters
 * scans the stored doubles and returns the names of those that are NaN or infinite, leaving it to
 * the caller to throw. The struct does no geometry itself; every value comes from the caller.
 */
using System;
using System.Collections.Generic;
using CommonMethods = MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection.CommonSectionMethods;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks
{
    /// <summary>
    /// Parameters of the combined plate and stiffener cross-section.
    /// </summary>
    public readonly struct DependentCrossSectionParameters
    {
        /// <summary>
        /// Old DependentCrossSectionParameters constructor with 7 parameters
        /// </summary>
        public DependentCrossSectionParameters(
            double effectiveAreaCombinedCrossSection, 
            double zb, double zt, 
            double inertiaMomentY,
            double radiusGyrationY, 
            double weBY, double weTY)
        {
            // The 7-argument form fills only the area, Zt and Zb, Iyy, the y radius of gyration
            // and the two y section moduli. Its parameters take zb before zt, so passing them in
            // top-then-bottom order silently swaps the two distances.
            EffectiveAreaCombinedCrossSection = effectiveAreaCombinedCrossSection;
            Zt = zt;
            Zb = zb;
            InertiaMomentY = inertiaMomentY;
            // Values this constructor cannot receive are set to zero, and TopIsStiffenerSide is
            // set to false. A reader of such an instance gets zero z inertia, product inertia, z
            // radius, YR, YL and z moduli rather than an error, and CheckParameters accepts these
            // zeros because they are finite.
            InertiaMomentZ = 0;
            InertiaMomentYZ = 0;
            RadiusGyrationY = radiusGyrationY;
            RadiusGyrationZ = 0;
            WeBY = weBY;
            WeTY = weTY;

            TopIsStiffenerSide = false;
            YR = 0;
            YL = 0;
            WeRZ = 0;
            WeLZ = 0;
        }

        /// <summary>
        /// Effective dependent cross-section parameters constructor with 15 parameters
        /// </summary>
        public DependentCrossSectionParameters(
            double effectiveAreaCombinedCrossSection, 
            double zb, double zt, 
            double inertiaMomentY, // Iyy
            double inertiaMomentZ, // Izz
            double inertiaMomentYZ, // Iyz
            double radiusGyrationY, // i_1 
            double radiusGyrationZ, // i_2
            double weBY, double weTY,
            double yR, double yL, 
            double weRZ, double weLZ,
            bool topIsStiffenerSide)
        {
            // As in the short form, zb comes before zt in the parameter list. topIsStiffenerSide
            // is the last argument, and CrossSectionCalculations throws when it is true while the
            // plate is also flagged at the top.
            EffectiveAreaCombinedCrossSection = effectiveAreaCombinedCrossSection;
            Zt = zt;
            Zb = zb;
            InertiaMomentY = inertiaMomentY;
            InertiaMomentZ = inertiaMomentZ;
            InertiaMomentYZ = inertiaMomentYZ;
            RadiusGyrationY = radiusGyrationY;
            RadiusGyrationZ = radiusGyrationZ;
            WeBY = weBY;
            WeTY = weTY;

            TopIsStiffenerSide = topIsStiffenerSide;
            YR = yR;
            YL = yL;
            WeRZ = weRZ;
            WeLZ = weLZ;
        }

        /// <summary>
        /// The properties have getters only, so a changed value needs a new instance.
        /// </summary>
        public double EffectiveAreaCombinedCrossSection { get; }
        public double Zt { get; }
        public double Zb { get; }

        // All the moment of inertial in mm4
        public double InertiaMomentY { get; }
        public double InertiaMomentZ { get; }
        public double InertiaMomentYZ { get; }
        public double RadiusGyrationY { get; }
        public double RadiusGyrationZ { get; }
        public double WeBY { get; }
        public double WeTY { get; }
        public bool TopIsStiffenerSide { get; }
        public double YR { get; }
        public double YL { get; }
        public double WeRZ { get; }
        public double WeLZ { get; } 
        
        /// <summary>
        /// Returns an empty list when all values pass, otherwise one entry per failing property
        /// holding only its name, in the order of the checks below. For example, a NaN Zt and an
        /// infinite WeLZ give ["Zt", "WeLZ"]. The bool TopIsStiffenerSide is not checked.
        /// </summary>
        public List<string> CheckParameters()
        {
            List<string> errorMessages = new List<string>();
            // A value fails when it is NaN or positive or negative infinity; zero and negative
            // values pass.
            if (Double.IsNaN(EffectiveAreaCombinedCrossSection) || !Double.IsFinite(EffectiveAreaCombinedCrossSection))
            {
                // nameof gives the property name as a compile-time string, so each entry follows a
                // rename of that property.
                errorMessages.Add(nameof(EffectiveAreaCombinedCrossSection).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            if (Double.IsNaN(Zt) || !Double.IsFinite(Zt))
            {
                errorMessages.Add(nameof(Zt).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (Double.IsNaN(Zb) || !Double.IsFinite(Zb))
            {
                errorMessages.Add(nameof(Zb).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (Double.IsNaN(InertiaMomentY) || !Double.IsFinite(InertiaMomentY))
            {
                errorMessages.Add(nameof(InertiaMomentY).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (Double.IsNaN(InertiaMomentZ) || !Double.IsFinite(InertiaMomentZ))
            {
                errorMessages.Add(nameof(InertiaMomentZ).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (Double.IsNaN(InertiaMomentYZ) || !Double.IsFinite(InertiaMomentYZ))
            {
                errorMessages.Add(nameof(InertiaMomentYZ).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (Double.IsNaN(RadiusGyrationY) || !Double.IsFinite(RadiusGyrationY))
            {
                errorMessages.Add(nameof(RadiusGyrationY).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (Double.IsNaN(RadiusGyrationZ) || !Double.IsFinite(RadiusGyrationZ))
            {
                errorMessages.Add(nameof(RadiusGyrationZ).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (Double.IsNaN(WeBY) || !Double.IsFinite(WeBY))
            {
                errorMessages.Add(nameof(WeBY).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (Double.IsNaN(WeTY) || !Double.IsFinite(WeTY))
            {
                errorMessages.Add(nameof(WeTY).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (Double.IsNaN(YR) || !Double.IsFinite(YR))
            {
                errorMessages.Add(nameof(YR).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (Double.IsNaN(YL) || !Double.IsFinite(YL))
            {
                errorMessages.Add(nameof(YL).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (Double.IsNaN(WeRZ) || !Double.IsFinite(WeRZ))
            {
                errorMessages.Add(nameof(WeRZ).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (Double.IsNaN(WeLZ) || !Double.IsFinite(WeLZ))
            {
                errorMessages.Add(nameof(WeLZ).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }          
            // A new list is built on each call, so the caller may keep or change it without
            // affecting the struct.
            return errorMessages;
        }
    }
}
