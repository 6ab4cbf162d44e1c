/*
 * Holds the dimensional parameters of a beam section and compares two such sets, using the lowest
 * finite double as the marker for an undefined parameter. The constructor sets a positive web
 * orientation and marks every dimension undefined except the two fillet radii, which start at 0.
 * DefinedParameter and NotDefinedParameter test values against that marker. The helper's Compare
 * treats two undefined values as equal, because their difference is zero.
 */
using MELVENIX.Sesam.Sections;

namespace MELVENIX.Sesam.Sif.Json
{
    public class SectionParametersIndependent
    {
        /// <summary>
        /// Equal to double.MinValue, so no finite value lies below it; negative infinity also tests
        /// as not defined.
        /// </summary>
        public const double NotDefinedSectionParameter = -1.7976931348623157E+308;
        /// <summary>
        /// Equals the value that the counter i must reach in
        /// SectionParametersIndependentHelper.Compare, which checks seventeen doubles and then
        /// WebOrientation.
        /// </summary>
        public const int NumberOfProperties = 18;

        /// <summary>
        /// A value counts as defined only when it lies above the marker, so any negative dimension
        /// other than the marker and negative infinity still counts as defined. NaN fails both this
        /// test and NotDefinedParameter.
        /// </summary>
        public static bool DefinedParameter(double sectionParameter)
        {
            return sectionParameter > NotDefinedSectionParameter;
        }
        public static bool NotDefinedParameter(double sectionParameter)
        {
            return sectionParameter <= NotDefinedSectionParameter;
        }

        public SectionParametersIndependent()
        {
            WebOrientation = WebOrientation.Positive;
            // The fillet radii default to 0, so unlike the other dimensions they test as defined
            // until changed.
            FilletRadius = 0;
            FilletRadiusInner = 0;
            FlangeThickness = NotDefinedSectionParameter;
            FlangeThicknessBottom = NotDefinedSectionParameter;
            FlangeThicknessTop = NotDefinedSectionParameter;
            FlangeWidth = NotDefinedSectionParameter;
            FlangeWidthBottom = NotDefinedSectionParameter;
            FlangeWidthBottomOffset = NotDefinedSectionParameter;
            FlangeWidthTop = NotDefinedSectionParameter;
            FlangeWidthTopOffset = NotDefinedSectionParameter;
            Height = NotDefinedSectionParameter;
            OuterDiameter = NotDefinedSectionParameter;
            OuterWebThickness = NotDefinedSectionParameter;
            Thickness = NotDefinedSectionParameter;
            WebSpacing = NotDefinedSectionParameter;
            WebThickness = NotDefinedSectionParameter;
            Width = NotDefinedSectionParameter;
        }

        public double FilletRadius { get; set; }
        public double FilletRadiusInner { get; set; }
        public double FlangeThickness { get; set; }
        public double FlangeThicknessBottom { get; set; }
        public double FlangeThicknessTop { get; set; }
        public double FlangeWidth { get; set; }
        public double FlangeWidthBottom { get; set; }
        public double FlangeWidthBottomOffset { get; set; }
        public double FlangeWidthTop { get; set; }
        public double FlangeWidthTopOffset { get; set; }
        public double Height { get; set; }
        public double OuterDiameter { get; set; }
        public double OuterWebThickness { get; set; }
        public double Thickness { get; set; }
        public double WebSpacing { get; set; }
        public double WebThickness { get; set; }
        public double Width { get; set; }
        /// <summary>
        /// POS: from flange in pos local y direction. NEG: from flange in neg local y direction.
        /// </summary>
        public WebOrientation WebOrientation { get; set; }
    }

    public static class SectionParametersIndependentHelper
    {
        /// <summary>
        /// Two nulls are equal and one null is not, unlike EntSectionHelpers.Compare. Each of the
        /// seventeen doubles whose absolute difference exceeds 1e-15 increments numberOfEqual, as
        /// does a different WebOrientation, and the sets are equal only when that count stays zero.
        /// An undefined FlangeWidth against 0.2 differs by about 1.8e308 and counts as a mismatch,
        /// while two undefined values differ by 0 and match. A NaN difference fails the &gt; test
        /// and is not counted.
        /// </summary>
        public static bool Compare(SectionParametersIndependent? thisOne, SectionParametersIndependent? other)
        {
            if (thisOne == null && other == null)
            {
                return true;
            }
            if (thisOne == null || other == null)
            {
                return false;
            }

            int numberOfEqual = 0;
            // i starts at 1 and is advanced after each of the seventeen double checks, ending at
            // 18. The i != 18 test therefore adds a mismatch only if a double check is added or
            // removed without updating 18.
            int i = 1;
            if (Math.Abs(thisOne.FilletRadius - other.FilletRadius) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.FilletRadiusInner - other.FilletRadiusInner) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.FlangeThickness - other.FlangeThickness) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.FlangeThicknessBottom - other.FlangeThicknessBottom) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.FlangeThicknessTop - other.FlangeThicknessTop) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.FlangeWidth - other.FlangeWidth) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.FlangeWidthBottom - other.FlangeWidthBottom) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.FlangeWidthBottomOffset - other.FlangeWidthBottomOffset) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.FlangeWidthTop - other.FlangeWidthTop) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.FlangeWidthTopOffset - other.FlangeWidthTopOffset) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Height - other.Height) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.OuterDiameter - other.OuterDiameter) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.OuterWebThickness - other.OuterWebThickness) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Thickness - other.Thickness) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.WebSpacing - other.WebSpacing) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.WebThickness - other.WebThickness) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Width - other.Width) > 1e-15) { numberOfEqual++; }
            i++;
            if (thisOne.WebOrientation != other.WebOrientation) { numberOfEqual++; }
            if (i != 18) { numberOfEqual++; }

            return numberOfEqual == 0;
        }
    }
}
