/*
 * Contract for settable stress concentration factors for axial, bending and shear stress.
 */
namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IStressConcentrationFactors
    {
        double SCFAxial { get; set; }
        double SCFBending { get; set; }
        double SCFShear { get; set; }
    }
}
