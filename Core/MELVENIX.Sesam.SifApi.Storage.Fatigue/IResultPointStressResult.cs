using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.Storage.Fatigue
{
    /// <summary>
    /// Stress state of one result point, with real and imaginary parts kept in separate arrays.
    /// </summary>
    public interface IResultPointStressResult
    {
        //1 Result point ID
        // Must be a result point ID belonging to the check point with give ID.
        int ResultPointId { get; }
        //2 Stress components, real part
        double[] StressesReal { get; }
        //3 Stress components, imaginary part
        double[] StressesImag { get; }

        //4 Principal stress direction
        Point PrincipalStressDirection { get; }
    }
}
