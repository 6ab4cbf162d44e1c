/*
 * Holds one result point's real stress components, optional imaginary components and principal
 * stress direction. The three-argument constructor leaves StressesImag unset, so reading it throws
 * ApplicationException. Arrays are stored as passed, not copied; FatigueResultWriter clones
 * StressesReal before use and never reads the imaginary part.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.Storage.Fatigue;

namespace MELVENIX.Sesam.Sif.Storage.Fatigue;

public class ResultPointStressResult : IResultPointStressResult
{
    private readonly bool _isStressesImagSet;
    private readonly double[] _stressesImag;

    public ResultPointStressResult(int resultPointId, double[] stressesReal, double[] stressesImag,
        Point principalStressDirection)
    {
        ResultPointId = resultPointId;
        StressesReal = stressesReal;
        _stressesImag = stressesImag;
        PrincipalStressDirection = principalStressDirection;
        _isStressesImagSet = true;
    }

    /// <summary>
    /// A PrincipalStressDirection equal to default(Point) makes the writer skip this point's
    /// direction.
    /// </summary>
    public ResultPointStressResult(int resultPointId, double[] stressesReal, Point principalStressDirection)
    {
        ResultPointId = resultPointId;
        StressesReal = stressesReal;
        PrincipalStressDirection = principalStressDirection;
        _isStressesImagSet = false;
    }

    public int ResultPointId { get; }

    public double[] StressesReal { get; }

    public double[] StressesImag
    {
        get
        {
            if (_isStressesImagSet) return _stressesImag;
            throw new ApplicationException("ResultPointStressResult.StressesImag - is not set - Use the full constructor.");
        }
    }

    public Point PrincipalStressDirection { get; }
}
