/*
 * Holds the options GetSmoothingConfig reads to decide how responses behave below and above the
 * response frequency range.
 */
namespace MELVENIX.Sesam.RecTool.Interpolation
{
    public class InterpolationSpecification
    {
        public bool SmoothenResponseOutsideFrequencyRange {get; set;}
        public bool ExtendResponseByConstantBelowSmallestFrequency { get; set; }

        public bool ExtendResponseByConstantAboveLargestFrequency { get; set; }

        public int InterpolationOrderFrequency { get; set; }
    }
}
