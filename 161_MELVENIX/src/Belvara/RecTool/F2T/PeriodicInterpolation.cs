/*
 * Linearly interpolates values on a periodic axis. The constructor wraps the x values into one
 * period that starts at ti and sorts them, and it records which original index each sorted point
 * came from. GetIndicesAndWeights returns the two neighbouring original indices with their
 * weights, joining the last and first points across the period boundary, and GetValueAt applies
 * those weights to y.
 */
namespace MELVENIX.Belvara.RecTool.F2T;

public class PeriodicInterpolation
{
    private readonly double[] x;
    private readonly double[]? y;
    private readonly double ti;
    private readonly double period;
    private readonly int[] permutationVector;

    public PeriodicInterpolation(IEnumerable<double> x, IEnumerable<double>? y, double ti, double period)
    {
        this.ti = ti;
        this.period = period;
        // Starting at negative infinity lets any first value pass.
        double last = double.NegativeInfinity;
        foreach (double xi in x)
        {
            if (xi <= last)
            {
                throw new Exception("Values on x-axis must be strictly increasing.");
            }

            last = xi;
        }

        var modifiedX = x.Select(GetModuloPeriod).ToList();
        // Maps each sorted position to its original index; with ti = 0 and period = 360, x = {350,
        // 370} wraps to {350, 10}, giving [1, 0].
        permutationVector = Enumerable.Range(0, modifiedX.Count).OrderBy(i => modifiedX[i]).ToArray();
        modifiedX.Sort();
        this.x = modifiedX.ToArray();
        // y may be null, in which case only GetIndicesAndWeights can be used.
        this.y = y != null ? y.ToArray() : null;
    }

    public double GetValueAt(double t)
    {
        if (y == null)
        {
            throw new Exception("No y-values provided.");
        }

        double value = 0;
        foreach ((int o, double w) in GetIndicesAndWeights(t))
        {
            value += y[o] * w;
        }

        return value;
    }

    public (int o, double w)[] GetIndicesAndWeights(double t)
    {
        double tBar = GetModuloPeriod(t);
        int pos = Array.BinarySearch(x, tBar);
        if (pos >= 0)
        {
            return new[] { (permutationVector[pos], 1d) };
        }

        // Index of first item larger than tBar
        pos = ~pos;

        // pos is the first index in x which is larger than tBar
        if (pos == 0)
        {
            // tBar is somewhere before first index
            double outerRange = x.First() + period - x.Last();

            // With sorted x = {10, 350}, period 360 and tBar 5: outerRange = 20, w = (5 − 350 +
            // 360)/20 = 0.75, so the last point gets weight 0.25 and the first gets 0.75.
            double w = (tBar - x.Last() + period) / outerRange;
            return new[] { (permutationVector[x.Length - 1], 1 - w), (permutationVector[0], w) };
        }

        if (pos >= x.Length)
        {
            // tBar is somewhere behind last index
            double outerRange = x.First() + period - x.Last();
            // Same gap as above; tBar 355 gives w = 0.25, so the last point gets 0.75 and the
            // first 0.25.
            double w = (tBar - x.Last()) / outerRange;
            return new[] { (permutationVector[x.Length - 1], 1 - w), (permutationVector[0], w) };
        }

        // An interior point lies between x[pos−1] and x[pos] and is weighted by how far along that
        // gap it sits.
        double innerRange = tBar - x[pos - 1];
        double interpolationRange = x[pos] - x[pos - 1];

        double fraction = innerRange / interpolationRange;

        return new[] { (permutationVector[pos - 1], 1 - fraction), (permutationVector[pos], fraction) };
    }

    /// <summary>
    /// C# % keeps the sign of the dividend, so period is added before the second modulo to bring
    /// negatives into range; with ti = 0 and period = 360, −10 becomes 350.
    /// </summary>
    private double GetModuloPeriod(double t) { return ((t - ti) % period + period) % period + ti; }
}
