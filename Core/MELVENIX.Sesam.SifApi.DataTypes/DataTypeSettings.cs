/*
 * Process-wide numeric limits: absolute and relative tolerances, a damage limit and an underflow
 * limit. Each starts at its constant, and any code may change it for every later reader.
 */
namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class DataTypeSettings
    {
        private const double AbsoluteToleranceDefault = 1.0e-6;
        private const double RelativeToleranceDefault = 1.0e-4;
        private const double DamageLimitDefault = 1.0e-15;
        /// <summary>
        /// 5.0e-324 parses to double.Epsilon, the smallest positive double.
        /// </summary>
        private const double UnderFlowLimitDefault = 5.0e-324;

        public static double AbsoluteTolerance { get; set; } = AbsoluteToleranceDefault;

        public static double RelativeTolerance { get; set; } = RelativeToleranceDefault;

        public static double DamageLimit { get; set; } = DamageLimitDefault;

        public static double UnderFlowLimit { get; set; } = UnderFlowLimitDefault;
    }
}
