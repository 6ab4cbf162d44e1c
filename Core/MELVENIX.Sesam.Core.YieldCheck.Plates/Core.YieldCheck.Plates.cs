/*
 * Holds the inputs of a plate yield check: the stress in YieldLoads and the limit parameters in
 * YieldModel.
 */
namespace MELVENIX.Sesam.Core.YieldCheck.Plates
{
    public class YieldLoads
    {
        public double relevantStress { get; set; }
    }

    public class YieldModel
    {
        public double Yield { get; set; }
        public double GammaM { get; set; }
        public double UsageFactorScaling { get; set; }
    }
}
