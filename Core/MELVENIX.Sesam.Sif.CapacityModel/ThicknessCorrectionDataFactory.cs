using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>Factory for creating the object holding thickness correction data</summary>
    public static class ThicknessCorrectionDataFactory
    {
        /// <summary>Create an object holding reference thickness, cut off thickness, and thickness correction exponent</summary>
        /// <param name="snCurveSpecification">Object specifying thickness correction parameters and S-N curve</param>
        /// <returns>Object holding thickness correction parameters</returns>
        public static IThicknessCorrectionData Create(ISnCurveSpecification snCurveSpecification)
        {
            // This builds the same data as the overload that takes three numbers, reading the
            // values from the S-N curve specification.
            return new ThicknessCorrectionData(snCurveSpecification.TheReferenceThickness, snCurveSpecification.TheCutOffThickness, snCurveSpecification.TheThicknessCorrectionExponent);
        }

        /// <summary>Create an object holding reference thickness, cut off thickness, and thickness correction exponent</summary>
        /// <param name="theReferenceThickness">Reference thickness - SN curve parameters correspond to this thickness</param>
        /// <param name="theCutOffThickness">Thickness limiter. Thickness correction is based on this one</param>
        /// <param name="theThicknessCorrectionExponent">0.2 above reference thickness, below this thickness minimum = 0.0, sometimes 0.25 is used below</param>
        /// <returns>Object holding thickness correction parameters</returns>
        public static IThicknessCorrectionData Create(double theReferenceThickness, double theCutOffThickness, double theThicknessCorrectionExponent)
        {
            return new ThicknessCorrectionData(theReferenceThickness, theCutOffThickness, theThicknessCorrectionExponent);
        }
    }

    /// <summary>Holds thickness correction parameters</summary>
    public class ThicknessCorrectionData : IThicknessCorrectionData
    {
        /// <summary>Constructor</summary>
        /// <param name="theReferenceThickness">Reference thickness - SN curve parameters correspond to this thickness</param>
        /// <param name="theCutOffThickness">Thickness limiter. Thickness correction is based on this one</param>
        /// <param name="theThicknessCorrectionExponent">0.2 above reference thickness, below this thickness minimum = 0.0, sometimes 0.25 is used below</param>
        public ThicknessCorrectionData(double theReferenceThickness, double theCutOffThickness, double theThicknessCorrectionExponent)
        {
            // The values are stored exactly as given, so a cut-off thickness that is smaller than
            // the reference thickness is also accepted.
            t_ref = theReferenceThickness;
            t_cut = theCutOffThickness;
            t_exp = theThicknessCorrectionExponent;
        }

        /// <summary>Gets reference_thickness - thickness correction for thickness below this is different from thickness correction for thickness above</summary>
        public double t_ref { get; }

        /// <summary>Gets thickness correction cut off - do not correct thickness below this value</summary>
        public double t_cut { get; }

        /// <summary>Gets thickness correction exponent - exponent used for thickness correction above reference thicknesses</summary>
        public double t_exp { get; }
    }
}
