/*
 * Contract for warping control: a method that derives a purged displacement vector from local
 * displacements, and a corrector flag.
 */
namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface ISesamCoreWarpControl
    {
        double[] ComputeThePurgedDisplacementVector(double[] localDisplacements);
        bool UseTheWarpingCorrector { get; }
    }
}
