/*
 * Reconstructs time-domain responses for many degrees of freedom from frequency-domain load
 * coefficients and per-DOF transfer functions. Init keeps only coefficients whose frequency lies
 * inside the smoothing band. It multiplies each kept coefficient by the transfer function
 * interpolated at that frequency and stores the products in flat amplitude arrays. Compute then
 * evaluates the inverse sum for one time step, on one thread or split over tasks, and writes into
 * a single result buffer. Init must run before Compute, and each Compute call overwrites the array
 * returned by the previous call.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using MELVENIX.Sesam.RecTool.Core;
using GALDALOR.Commons.Mathematics;
using MELVENIX.Sesam.RecTool.Interpolation;

namespace MELVENIX.Sesam.RecTool.Fourier;

/// <summary>
/// Inverse Fourier transformer.
/// </summary>
public class InverseFourierTransformer : IInverseFourierTransformer
{
    /// <summary>
    /// Real and imaginary parts of the kept coefficients, in kept order; their length is the number
    /// of terms summed per DOF.
    /// </summary>
    private double[] reSimaCoeff;
    private double[] imSimaCoeff;
    /// <summary>
    /// Filled by Compute for the current time step with one (sin, cos) pair per kept coefficient,
    /// then read by both summation paths.
    /// </summary>
    private (double sin, double cos)[] sincosn;
    /// <summary>
    /// This same array is returned by every Compute call, so a caller that needs earlier steps must
    /// copy it.
    /// </summary>
    private double[] sestraResponseBuffer;
    /// <summary>
    /// Flat arrays of ndofs × nf entries: entry k*nf + j holds kept coefficient j times the
    /// response of DOF k.
    /// </summary>
    private double[] reAmplitudeBuffer;
    private double[] imAmplitudeBuffer;

    private int ndofs;
    private double[] simaFrequencies;
    private readonly bool parallelize;
    /// <summary>
    /// Length of the time series; it sets the phase step 2π/N and, by its parity, how the real sum
    /// is scaled.
    /// </summary>
    private readonly int N;
    private bool real;
    /// <summary>
    /// Count before band filtering; the denominator uses this count, not the kept count, so
    /// removing terms does not rescale the result.
    /// </summary>
    private int nOrigCoeff;
    private int[] frequencyIndicesUsed; //index of original simaCoefficients that we use. If some low and high frequencies are removed by SmoothingVector


    private readonly InterpolationSpecification specification;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="numberOfTimeSteps">Number of time steps (N)</param>
    /// <param name="specification">Interpolation spec.</param>
    /// <param name="parallelize">Whether to run in parallel. Could improve or deteriorate performance.</param>
    public InverseFourierTransformer(int numberOfTimeSteps, InterpolationSpecification specification, bool parallelize = false)
    {
        this.parallelize = parallelize;
        N = numberOfTimeSteps;
        this.specification = specification;
    }

    /// <inheritdoc />
    public int NumberOfTimeSteps => N;


    /// <inheritdoc />
    public double[] Compute(int timeStep)
    {
        int it = timeStep;
        int n = reSimaCoeff.Length;
        for (int j = 0; j < n; j++)
            sincosn[j] = Math.SinCos(2 * Math.PI * frequencyIndicesUsed[j] * it / N);


        if (!parallelize)
            return ComputeSequentially(real);

        return ComputeInParallel(real);
    }

    /// <inheritdoc />>
    public void Init(Complex[] simaCoefficients, double[] simaFrequencies, Complex[][] sestraResponses, double[] sestraFrequencies)
    {
        // Complex mode: every kept term is summed once and the denominator is the original
        // coefficient count.
        Init(simaCoefficients, simaFrequencies, sestraResponses, sestraFrequencies, false);
    }

    /// <inheritdoc />
    public void InitReal(Complex[] simaCoefficients, double[] simaFrequencies, Complex[][] sestraResponses, double[] sestraFrequencies)
    {
        Init(simaCoefficients, simaFrequencies, sestraResponses, sestraFrequencies, true);
    }

    private void Init(Complex[] simaCoefficients, double[] simaFrequencies, Complex[][] sestraResponses, double[] sestraFrequencies, bool real)
    {
        nOrigCoeff = simaCoefficients.Length;
        if (simaCoefficients.Length != simaFrequencies.Length)
            throw new ArgumentException("The number of SIMA frequencies must be the same as the number of SIMA coefficients.");

        this.real = real;

        ndofs = sestraResponses.Length;

        //remove some low and high frequencies according to SmoothingVector
        var smoothing = InterpolationHelpers.GetSmoothingConfig(sestraFrequencies, specification);
        var simaFreq = new System.Collections.Generic.List<double>();
        var simaCoeff = new System.Collections.Generic.List<Complex>();
        bool removedHighFrequencies = false;
        bool removedLowFrequencies = false;
        System.Collections.Generic.List<int> frequencyIndices = new System.Collections.Generic.List<int>();
        for (int j = 0; j < simaFrequencies.Length; j++)
        {
            // Frequencies lying exactly on a bound are kept.
            if ((simaFrequencies[j] < smoothing.LowerFrequency) || (simaFrequencies[j] > smoothing.UpperFrequency))
                continue;

            simaFreq.Add(simaFrequencies[j]);
            simaCoeff.Add(simaCoefficients[j]);
            frequencyIndices.Add(j);
            // These flags become true when the first or last original coefficient survives the
            // band, which is when the end-term halving below applies.
            if (j == 0)
                removedLowFrequencies = true;
            if (j == simaFrequencies.Length - 1)
                removedHighFrequencies = true;
        }

        frequencyIndicesUsed = frequencyIndices.ToArray();
        this.simaFrequencies = simaFreq.ToArray();
        sestraResponseBuffer = new double[ndofs];
        int nf = simaCoeff.Count();
        reAmplitudeBuffer = new double[ndofs * nf];  //amplitudes of all response DOFs combined
        imAmplitudeBuffer = new double[ndofs * nf];  //amplitudes of all response DOFs combined
        sincosn = new (double sin, double cos)[nf]; //buffer for sin/cos of different frequencies used for a given time

        reSimaCoeff = new double[nf];
        imSimaCoeff = new double[nf];

        for (int j = 0; j < nf; j++)
        {
            Complex simaCoeff1 = simaCoeff[j];
            reSimaCoeff[j] = simaCoeff1.Real;
            imSimaCoeff[j] = simaCoeff1.Imaginary;
        }

        //correction of first and coefficients when removing frequencies with SmoothingVector
        if (real)
        {
            // In real mode the first term and, for even N, the last term are halved relative to
            // interior terms, to match the denominator below; e.g. N = 8 with 5 coefficients gives
            // denominator 4, so an end term contributes c/8 and an interior term c/4.
            if (removedLowFrequencies)
            {
                reSimaCoeff[0] *= 0.5;
                imSimaCoeff[0] *= 0.5;
            }

            // For odd N the last kept term is not halved.
            if (N % 2 == 0)
            {
                if(removedHighFrequencies)
                {
                    reSimaCoeff[nf - 1] *= 0.5;
                    imSimaCoeff[nf - 1] *= 0.5;
                }
            }
            //else dont do anything, last coeff is 0.
        }

        // Sized from the first response's length, so all responses are expected to share that
        // length; zero DOFs give an empty buffer.
        var sestraFreqAndVectorBuffer = new Complex[InterpolationHelpers.GetLengthOfInterpolationVector(sestraResponses.Length == 0 ? 0 : sestraResponses[0].Length, smoothing)];
        var smoothedSestraFrequencies = InterpolationHelpers.GetSestraFrequencies(sestraFrequencies, smoothing);
        for (int k = 0; k < ndofs; k++)
        {
            // The buffer is refilled for each DOF, so all lookups for DOF k finish before the fill
            // for the next DOF.
            InterpolationHelpers.FillValueArray(sestraResponses[k], sestraFreqAndVectorBuffer, smoothing);
            MultiSeriesInterpolation<Complex> interpolation = MultiSeriesInterpolation.CreateComplex(smoothedSestraFrequencies, [sestraFreqAndVectorBuffer]);
            int iampDof = k * nf;
            for (int j = 0; j < nf; j++)
            {
                double simaFrequency = this.simaFrequencies[j];
                Complex responseValue = interpolation.GetValueAt(simaFrequency, 0);
                // Complex product of coefficient and response, split into its real and imaginary
                // parts.
                reAmplitudeBuffer[iampDof] = reSimaCoeff[j] * responseValue.Real - imSimaCoeff[j] * responseValue.Imaginary;
                imAmplitudeBuffer[iampDof] = reSimaCoeff[j] * responseValue.Imaginary + imSimaCoeff[j] * responseValue.Real;
                iampDof++;
            }
        }

    }


    private double[] ComputeSequentially(bool real)
    {
        int nf = reSimaCoeff.Length;
        double denominator = GetDenominatorForResponseSummation(real);

        for (int i = 0; i < ndofs; i++)
        {
            double r = 0;
            int iampDof = i * nf;
            for (int j = 0; j < nf; j++)
            {
                // Real part of amplitude·e^{iθ}, which is re·cos − im·sin; the imaginary part of
                // the sum is not kept.
                r += reAmplitudeBuffer[iampDof] * sincosn[j].cos - imAmplitudeBuffer[iampDof] * sincosn[j].sin;
                iampDof++;
            }

            sestraResponseBuffer[i] = r / denominator;
        }

        return sestraResponseBuffer;
    }

    private double[] ComputeInParallel(bool real)
    {
        int nf = reSimaCoeff.Length;
        double denominator = GetDenominatorForResponseSummation(real);
        //parallelize by dofs, but in chunks. If note chunked with maximum parallelism there will be average 6 dofs per task. If too few dofs, the overhead deteriorates performance
        int numTasks = Environment.ProcessorCount;
        // Example: 50 DOFs on 8 processors gives 6 per task. The loop raises the task count to 9
        // so that 54 slots cover all 50, and the Min below stops the last task at 50. With 3 DOFs,
        // tasks 3 to 7 get empty ranges.
        int numberOfDofsPerTask = Math.Max(1, ndofs / numTasks);
        while (ndofs > numberOfDofsPerTask * numTasks)
            numTasks++;

        Parallel.For(0, numTasks, new ParallelOptions{MaxDegreeOfParallelism = numTasks}, it =>
        {
            // Task ranges are disjoint, so each task writes separate elements of the result
            // buffer.
            int ti = it * numberOfDofsPerTask;
            int toi = Math.Min(ndofs, (it+1) *numberOfDofsPerTask);

            for (int i = ti; i < toi; i++)
            {
                double r = 0;
                int iampDof = i * nf;
                for (int j = 0; j < nf; j++)
                {
                    r += reAmplitudeBuffer[iampDof] * sincosn[j].cos - imAmplitudeBuffer[iampDof] * sincosn[j].sin;
                    iampDof++;
                }

                sestraResponseBuffer[i] = r / denominator;
            }
        });

        return sestraResponseBuffer;
    }

    private double GetDenominatorForResponseSummation(bool real)
    {
        // Real mode subtracts 1 for even N and 0.5 for odd N; with N/2+1 or (N+1)/2 original
        // coefficients, both cases give N/2.
        double denominator = nOrigCoeff;
        if (real)
        {
            if (N % 2 == 0)
                denominator--;
            else denominator -= 0.5;
        }
        return denominator;
    }

}
