/*
 * Sums a frequency-domain response back into a time series using precomputed phase tables. Init
 * stores complex coefficients and their frequencies and fills sine and cosine tables for every
 * pair of time and frequency, optionally shifting each phase by a drift term. InverseCosine then
 * interpolates the given response at the stored frequencies, multiplies it by the coefficients,
 * and adds up the real parts of the products rotated by each phase. Init must run before either
 * InverseCosine overload, because the fields it sets are dereferenced without checks. The buffers
 * are reused from call to call, so one instance is not meant for concurrent calls.
 */
using System.Numerics;
using MELVENIX.Belvara.RecTool.Core;

// ReSharper disable IdentifierTypo

namespace MELVENIX.Belvara.RecTool.F2T;

/// <summary>
///     Requires a function representation so that we can find the value at any time t.
/// </summary>
public class InverseCosineSummation
{
    /// <summary>
    /// Supplies the interpolation order and the smoothing settings read on every InverseCosine
    /// call.
    /// </summary>
    private readonly InterpolationSpecification specification;
    /// <summary>
    /// Indexed [time index][frequency index]; holds the cosine of each phase, with sinTable
    /// alongside.
    /// </summary>
    private double[][]? cosTable;
    /// <summary>
    /// Scratch space of one entry per stored frequency, overwritten on each call.
    /// </summary>
    private double[]? imagBuffer;
    /// <summary>
    /// Paired index by index with simaFrequencies.
    /// </summary>
    private Complex[]? simaCoefficients;
    private double[]? realBuffer;
    private double[]? simaFrequencies;
    private double[][]? sinTable;
    /// <summary>
    /// Reused output; the full-series overload returns a copy of it.
    /// </summary>
    private double[]? timeDomainResponse;

    public InverseCosineSummation(InterpolationSpecification specification) { this.specification = specification; }

    /// <param name="reSestraResponses">
    ///     Represents a vector X. Length must be the same as frequencies. The kth index of this
    ///     array corresponds exactly to the kth frequency in frequencies.
    /// </param>
    /// <param name="imSestraResponses">
    ///     Represents a vector X. Length must be the same as frequencies. The kth index of this
    ///     array corresponds exactly to the kth frequency in frequencies.
    /// </param>
    /// <param name="sestraFrequencies">
    ///     Represents a vector f. Vector components must not be negative and must be strictly
    ///     monotonously increasing.
    /// </param>
    public double[] InverseCosine(double[] reSestraResponses, double[] imSestraResponses, double[] sestraFrequencies)
    {
        var smoothingConfig = F2THelpers.GetSmoothingConfig(sestraFrequencies, specification);
        var (realInterpolation, imagInterpolation) =
            F2THelpers.GetInterpolations(sestraFrequencies, reSestraResponses, imSestraResponses,
                F2THelpers.GetInterpolationMethod(specification.InterpolationOrderFrequency), smoothingConfig);
        // The loop runs over the frequencies stored by Init, not over sestraFrequencies, which
        // only feed the interpolation.
        int frequencyCount = simaFrequencies!.Length;

        // ReSharper disable once ForCanBeConvertedToForeach
        for (int i = 0; i < frequencyCount; i++)
        {
            double frequency = simaFrequencies[i];
            double reSestraResponse = realInterpolation.GetValueAt(frequency);
            double imSestraResponse = imagInterpolation.GetValueAt(frequency);
            // Real and imaginary parts of coefficient times response; for example (1+2i)(3+4i)
            // gives -5 for the real part and 10 for the imaginary part.
            realBuffer![i] = simaCoefficients![i].Real * reSestraResponse - simaCoefficients![i].Imaginary * imSestraResponse;
            imagBuffer![i] = simaCoefficients![i].Real * imSestraResponse + simaCoefficients![i].Imaginary * reSestraResponse;
        }

        // Note that this outer loop is parallelizable with respect to time
        for (int t = 0; t < timeDomainResponse!.Length; t++)
        {
            double tSum = 0;
            for (int i = 0; i < frequencyCount; i++)
            {
                // a·cos v − b·sin v is the real part of (a+ib)·e^{iv}, so each term keeps only the
                // real part of the rotated product.
                tSum += realBuffer![i] * cosTable![t][i] - imagBuffer![i] * sinTable![t][i];
            }

            timeDomainResponse[t] = tSum;
        }

        // Returns a copy so the next call does not overwrite an array the caller holds.
        return timeDomainResponse.ToArray();
    }

    public double InverseCosine(double[] reSestraResponses, double[] imSestraResponses, double[] sestraFrequencies,
        int timestep)
    {
        // The interpolation and the products are rebuilt on every call, even when only the
        // timestep changes.
        var smoothingConfig = F2THelpers.GetSmoothingConfig(sestraFrequencies, specification);
        var (realInterpolation, imagInterpolation) =
            F2THelpers.GetInterpolations(sestraFrequencies, reSestraResponses, imSestraResponses,
                F2THelpers.GetInterpolationMethod(specification.InterpolationOrderFrequency), smoothingConfig);
        int frequencyCount = simaFrequencies!.Length;

        // ReSharper disable once ForCanBeConvertedToForeach
        for (int i = 0; i < frequencyCount; i++)
        {
            double frequency = simaFrequencies[i];
            double reSestraResponse = realInterpolation.GetValueAt(frequency);
            double imSestraResponse = imagInterpolation.GetValueAt(frequency);

            realBuffer![i] = simaCoefficients![i].Real * reSestraResponse - simaCoefficients![i].Imaginary * imSestraResponse;
            imagBuffer![i] = simaCoefficients![i].Real * imSestraResponse + simaCoefficients![i].Imaginary * reSestraResponse;
        }

        double returnValue = 0;
        for (int i = 0; i < frequencyCount; i++)
        {
            // timestep indexes the times passed to Init and must lie between zero and their count
            // minus one.
            returnValue += realBuffer![i] * cosTable![timestep][i] - imagBuffer![i] * sinTable![timestep][i];
        }

        return returnValue;
    }

    public void Init(Complex[] simaCoefficients, double[] simaFrequencies, IEnumerable<double> times,
        double depth,
        double g,
        double waveHeadingDeg, IEnumerable<double> driftMotionX, IEnumerable<double> driftMotionY)
    {
        // times is enumerated twice, here and by ToArray below.
        int timesCount = times.Count();
        double[] driftMotionXArray = driftMotionX.ToArray();
        double[] driftMotionYArray = driftMotionY.ToArray();
        // Drift arrays longer than times are accepted, and their extra entries are never read.
        if (driftMotionXArray.Count() < timesCount || driftMotionYArray.Count() < timesCount)
        {
            throw new ArgumentException(
                "Horizontal drift motion data must have the same number of time steps as the times array.");
        }

        Allocate(timesCount, simaCoefficients, simaFrequencies);

        double[] waveNumbers = new double[simaFrequencies.Length];

        for (int i = 0; i < simaFrequencies.Length; i++)
        {
            // The frequencies are in cycles per unit time, so they are turned into angular
            // frequency before Dispersion.GetWaveNumber.
            double omega = 2d * Math.PI * simaFrequencies[i];
            waveNumbers[i] = Dispersion.GetWaveNumber(depth, g, omega);
        }

        double[] times0 = times.ToArray();
        // The heading splits the drift into the parts that are projected onto the wave direction
        // below.
        double waveHeadingRad = MathUtilities.DegToRad(waveHeadingDeg);
        double cosHeading = Math.Cos(waveHeadingRad);
        double sinHeading = Math.Sin(waveHeadingRad);

        for (int t = 0; t < timesCount; t++)
        {
            // Phase before drift is 2π·t·f; for example t = 5 and f = 0.1 give π, so cos = −1 and
            // sin ≈ 0.
            double timeOmega = 2 * Math.PI * times0[t];
            sinTable![t] = new double[simaFrequencies.Length];
            cosTable![t] = new double[simaFrequencies.Length];
            // Each drift component is weighted by the heading's cosine or sine, and the two are
            // summed into one displacement along the wave.
            double surgeDrift = cosHeading * driftMotionXArray[t];
            double swayDrift = sinHeading * driftMotionYArray[t];
            for (int i = 0; i < simaFrequencies.Length; i++)
            {
                double v = timeOmega * simaFrequencies[i];
                // Shifts the phase by the wave number times that displacement, so every frequency
                // is shifted by its own amount.
                double driftExponent = waveNumbers[i] * (surgeDrift + swayDrift);
                v += driftExponent;
                sinTable[t][i] = Math.Sin(v);
                cosTable[t][i] = Math.Cos(v);
            }
        }
    }


    /// <summary>
    /// Gives the same tables as the drift overload would with zero drift.
    /// </summary>
    public void Init(Complex[] simaCoefficients, double[] simaFrequencies, IEnumerable<double> times)
    {
        int timesCount = times.Count();
        Allocate(timesCount, simaCoefficients, simaFrequencies);
        double[] t = times.ToArray();
        for (int time = 0; time < timesCount; time++)
        {
            double timeOmega = 2 * Math.PI * t[time];
            sinTable![time] = new double[simaFrequencies.Length];
            cosTable![time] = new double[simaFrequencies.Length];
            for (int i = 0; i < simaFrequencies.Length; i++)
            {
                double v = timeOmega * simaFrequencies[i];
                sinTable[time][i] = Math.Sin(v);
                cosTable[time][i] = Math.Cos(v);
            }
        }
    }

    /// <summary>
    /// Keeps references to the caller's arrays and replaces any previous tables, so calling Init
    /// again resets the instance; the table rows are filled in by the Init overloads.
    /// </summary>
    private void Allocate(int timesCount, Complex[] simaCoefficients, double[] simaFrequencies)
    {
        this.simaFrequencies = simaFrequencies;
        this.simaCoefficients = simaCoefficients;
        sinTable = new double[timesCount][];
        cosTable = new double[timesCount][];
        timeDomainResponse = new double[timesCount];
        realBuffer = new double[simaFrequencies.Length];
        imagBuffer = new double[simaFrequencies.Length];
    }
}
