/*
 * Supplies a fixed bending-stress reduction factor of 0.6 on every call.
 */
namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public static class BendingStressReductionFactor
    {
        public static double Factor()
        {
            return 0.6d;
        }
    }
}
