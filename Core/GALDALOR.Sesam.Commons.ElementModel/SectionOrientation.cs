/*
 * Wetness states of a section. The sign separates port (positive) from starboard (negative), and
 * None and TotallySubmerged share 0, so they compare equal.
 */
namespace GALDALOR.Sesam.Commons.ElementModel
{
    public enum SectionOrientation
    {
        None = 0,

        PartiallyWetPortSide = 1,

        PartiallyWetStarboardSide = -1,

        PartiallyWetPortSideNotContributingToWaterline = 10,

        PartiallyWetStarboardSideNotContributingToWaterline = -10,

        TotallyDry = 2,

        TotallySubmerged = 0
    }
}
