/*
 * Turns frequency-domain coefficients into time-domain responses, one time step at a time, by
 * summing cosine terms directly. Init or InitReal must run first. It drops coefficients outside
 * the smoothing frequency range, interpolates the response table for each degree of freedom at the
 * kept frequencies, and stores the complex products in flat buffers. Compute then fills a
 * sine/cosine table for the given step and sums each degree of freedom's terms, either
 * sequentially or over parallel tasks. It divides by a denominator that depends on the original
 * coefficient count and the real flag.
 */
using MELVENIX.Sesam.RecTool.Core;
using GALDALOR.Commons.Mathematics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;

namespace MELVENIX.Sesam.RecTool.F2T
{
   public class InverseFourierTransformer : IInverseFourierTransformer
   {
      private double[] reSimaCoeff;
      private double[] imSimaCoeff;
      /// <summary>
      /// One (sin, cos) pair per kept frequency for the current time step; Compute refills it and
      /// both summation paths only read it.
      /// </summary>
      private (double sinNOmegaDelta, double cosNOmegaDelta)[] sincosn;
      private double[] sestraResponseBuffer; // sestra response at time step
      private double[] reAmplitudeBuffer; // re response amplitudes from sestra
      private double[] imAmplitudeBuffer; // im response amplitudes from sestra
      private int ndofs;
      private double[] simaFrequencies; // due to precalculation of sincosN()
      private readonly bool parallelize;
      private readonly int N;
      private bool real;
      private int nOrigCoeff; // number of coeff. before filtering out certain coeff. below/above frequency ranges
      private int[] frequencyIndicesUsed; // If below/above range filtering is applied, this is the non-filtered out frequency indices
      private readonly InterpolationMethod interpolationMethod;
      private readonly InterpolationSpecification specification;

      public InverseFourierTransformer(int numberOfTimeSteps, InterpolationSpecification specification, bool parallelize = false)
      {
         this.parallelize = parallelize;
         this.N = numberOfTimeSteps;
         this.interpolationMethod = F2THelpers.GetInterpolationMethod(specification.InterpolationOrderFrequency);
         this.specification = specification;
      }

      public int NumberOfTimeSteps => this.N;

      /// <summary>
      /// Reads the arrays that Init allocates, so calling it before Init or InitReal fails on a
      /// null array. The returned array is the instance's shared buffer, which the next call
      /// overwrites.
      /// </summary>
      public double[] Compute(int timeStep)
      {
         var n = timeStep;

         var frequencyCount = this.reSimaCoeff.Length;
         for (int index = 0; index < frequencyCount; index++)
         {
            // The angle uses the frequency's original position in the input array, not its value,
            // so each kept coefficient stays on its own bin; e.g. with N = 8, original index 2 and
            // step 1 the angle is 2π·2·1/8 = π/2.
            var omegaDelta = 2 * Math.PI * this.frequencyIndicesUsed[index] * n / this.N;
            this.sincosn[index] = Math.SinCos(omegaDelta);
         }

         return !parallelize ? ComputeSequentially(real) : ComputeInParallel(real);
      }

      
      /// <summary>
      /// Initializes for frequency-domain accumulation with source frequencies (SIMA) and additional base reciprocity response values (SESTRA),
      /// assumes complex output in general.
      /// </summary>
      /// <param name="simaCoefficients"></param>
      /// <param name="simaFrequencies"></param>
      /// <param name="sestraResponses"></param>
      /// <param name="sestraFrequencies"></param>
      public void Init(Complex[] simaCoefficients, double[] simaFrequencies, Complex[,] sestraResponses, double[] sestraFrequencies)
      {
         this.Init(simaCoefficients, simaFrequencies, sestraResponses, sestraFrequencies, false);
      }

      /// <summary>
      /// Initializes for frequency-domain accumulation with source frequencies (SIMA) and additional base reciprocity response values (SESTRA),
      /// assumes real output.
      /// </summary>
      /// <param name="simaCoefficients"></param>
      /// <param name="simaFrequencies"></param>
      /// <param name="sestraResponses"></param>
      /// <param name="sestraFrequencies"></param>
      public void InitReal(Complex[] simaCoefficients, double[] simaFrequencies, Complex[,] sestraResponses, double[] sestraFrequencies)
      {
         this.Init(simaCoefficients, simaFrequencies, sestraResponses, sestraFrequencies, true);
      }

      /// <summary>
      /// Both public initializers end here; real selects the halving of end coefficients below and
      /// the denominator Compute uses later.
      /// </summary>
      private void Init(Complex[] simaCoefficients, double[] simaFrequencies, Complex[,] sestraResponses, double[] sestraFrequencies, bool real)
      {
         // Counted before range filtering; GetDenominatorForResponseSummation divides by this
         // count, not by the number of kept coefficients.
         this.nOrigCoeff = simaCoefficients.Length;
         
         if (simaCoefficients.Length != simaFrequencies.Length)
         {
            throw new ArgumentException("The number of SIMA frequencies must be the same as the number of SIMA coefficients.");
         }
         
         this.real = real;

         // Rows of sestraResponses are degrees of freedom and columns are response frequencies, so
         // every later buffer is sized by the row count.
         this.ndofs = sestraResponses.GetLength(0);

         var smoothingConfig = F2THelpers.GetSmoothingConfig(sestraFrequencies, specification);

         var simaFreqsInRange = new List<double>();
         var simaCoeffsInRange = new List<Complex>();
         bool including_highest_frequency = false;
         bool including_lowest_frequency = false;
         var frequencyIndicesUsedList = new List<int>();

         for (int i = 0; i < simaFrequencies.Length; ++i)
         {
            // An out-of-range frequency is skipped along with its index, so it contributes nothing
            // at any time step.
            if (simaFrequencies[i] < smoothingConfig.lowerFrequency || 
                simaFrequencies[i] > smoothingConfig.upperFrequency)
            {
               continue;
            }

            simaFreqsInRange.Add(simaFrequencies[i]);
            simaCoeffsInRange.Add(simaCoefficients[i]);
            frequencyIndicesUsedList.Add(i);
            // The end flags record whether the first or last input entry survived filtering, so
            // the halving below touches kept slot 0 or simaLength - 1 only when those slots hold
            // those entries.
            if (i == 0)
            {
               including_lowest_frequency = true;
            }

            if (i == simaFrequencies.Length - 1)
            {
               including_highest_frequency = true;
            }

         }

         this.frequencyIndicesUsed = frequencyIndicesUsedList.ToArray();
         this.simaFrequencies = simaFreqsInRange.ToArray();
         this.sestraResponseBuffer = new double[this.ndofs];
         var simaLength = simaCoeffsInRange.Count();
         this.reAmplitudeBuffer = new double[this.ndofs * simaLength];
         this.imAmplitudeBuffer = new double[this.ndofs * simaLength];
         this.sincosn = new (double sinNOmegaDelta, double cosNOmegaDelta)[simaLength];
         this.reSimaCoeff = new double[simaLength];
         this.imSimaCoeff = new double[simaLength];
         for (int index = 0; index < simaLength; index++)
         {
            var coefficient = simaCoeffsInRange[index];
            this.reSimaCoeff[index] = coefficient.Real;
            this.imSimaCoeff[index] = coefficient.Imaginary;

         }

         // For real output the first kept coefficient is halved if it is input entry 0, and the
         // last only when N is even and it is the final input entry. The products stored below
         // already carry this factor.
         if (real)
         {
            if (including_lowest_frequency)
            {
               this.reSimaCoeff[0] *= 0.5;
               this.imSimaCoeff[0] *= 0.5;
            }
            if (this.N % 2 == 0 & including_highest_frequency)
            {
               this.reSimaCoeff[simaLength - 1] *= 0.5;
               this.imSimaCoeff[simaLength - 1] *= 0.5;
            }
         }
         // The padded value arrays are allocated once and reused for every degree of freedom;
         // FillValueArray refills them on each pass before new interpolators are built.
         var numberOfSestraFrequencies = sestraResponses.GetLength(1);
         var numberOfElements = F2THelpers.GetLengthOfInterpolationVector(numberOfSestraFrequencies, smoothingConfig);
         var sestraReValuesWithPadding = new double[numberOfElements];
         var sestraImValuesWithPadding = new double[numberOfElements];

         var sestraReValues = new double[numberOfSestraFrequencies];
         var sestraImValues = new double[numberOfSestraFrequencies];

         var xValues = F2THelpers.GetSestraFrequencies(sestraFrequencies, smoothingConfig);

         for (int it = 0; it < this.ndofs; ++it)
         {
            
            // we don't cache reSestraResponses and imSestraResponses across it (degrees of freedom), due to our assumption of one 
            // DOF per (assumed one) body.
            for (int jj = 0; jj < numberOfSestraFrequencies; ++jj)
            {
               var response = sestraResponses[it, jj];
               sestraReValues[jj] = response.Real;
               sestraImValues[jj] = response.Imaginary;
            }

            F2THelpers.FillValueArray(sestraReValues, sestraReValuesWithPadding, smoothingConfig);
            F2THelpers.FillValueArray(sestraImValues, sestraImValuesWithPadding, smoothingConfig);

            
            var reSestraInterpolator = new Interpolation(xValues, sestraReValuesWithPadding, this.interpolationMethod);
            var imSestraInterpolator = new Interpolation(xValues, sestraImValuesWithPadding, this.interpolationMethod);
            // Buffers are laid out by degree of freedom first: term ij of degree of freedom it
            // sits at it * simaLength + ij, the same running index j that the summation loops
            // walk.
            var offset = it * simaLength;
            for (int ij = 0; ij < simaLength; ++ij)
            {
               var frequency = this.simaFrequencies[ij];
               var sestraReInterpValue = reSestraInterpolator.GetValueAt(frequency);
               var sestraImInterpValue = imSestraInterpolator.GetValueAt(frequency);

               // Complex product (a + ib)(c + id) = (ac - bd) + i(ad + bc) of coefficient and
               // interpolated response, computed once so that each Compute call needs only the
               // sine/cosine table.
               reAmplitudeBuffer[ij + offset] = reSimaCoeff[ij] * sestraReInterpValue - imSimaCoeff[ij] * sestraImInterpValue;
               imAmplitudeBuffer[ij + offset] = reSimaCoeff[ij] * sestraImInterpValue + imSimaCoeff[ij] * sestraReInterpValue;
            }
         }
      }

      private double[] ComputeSequentially(bool real)
      {
         var nf = this.reSimaCoeff.Length;

         double denominator = GetDenominatorForResponseSummation(real);

         for (int it = 0; it < this.ndofs; ++it)
         {
            var sum = 0.0;
            var j = it * nf;
            for (int i = 0; i < nf; ++i, ++j)
            {
               // Real part of amplitude times e^{iθ}, that is re·cos θ - im·sin θ, summed over all
               // kept frequencies.
               sum += this.reAmplitudeBuffer[j] * this.sincosn[i].cosNOmegaDelta - this.imAmplitudeBuffer[j] * this.sincosn[i].sinNOmegaDelta;
            }

            this.sestraResponseBuffer[it] = sum / denominator;
         }
         return this.sestraResponseBuffer;
      }

      private double[] ComputeInParallel(bool real)
      {
         var nf = this.reSimaCoeff.Length;
         var denominator = this.GetDenominatorForResponseSummation(real);
         // Starts from the processor count and raises the task count until tasks times block size
         // covers every degree of freedom.
         int numTasks = Environment.ProcessorCount;

         // Example: 10 degrees of freedom on 4 processors give blocks of 2, and 8 < 10 raises
         // numTasks to 5. With 3 degrees of freedom the blocks are 1 and the fourth task gets an
         // empty range.
         var numberOfDofsPerTask = Math.Max(1, this.ndofs / numTasks);
         while (this.ndofs > numberOfDofsPerTask * numTasks)
         {
            numTasks++;
         }
         // Each task writes its own block of sestraResponseBuffer and only reads the amplitude and
         // sine/cosine arrays, so no two tasks write the same slot.
         Parallel.For(0, numTasks, new ParallelOptions() { MaxDegreeOfParallelism = numTasks }, it =>
         {
            var maxDof = Math.Min(this.ndofs, (it + 1) * numberOfDofsPerTask);
            for (int k = it * numberOfDofsPerTask; k < maxDof; ++k)
            {
               var sum = 0.0;
               var j = k * nf;
               for (int i = 0; i < nf; ++i, ++j)
               {
                  sum += this.reAmplitudeBuffer[j] * this.sincosn[i].cosNOmegaDelta - this.imAmplitudeBuffer[j] * this.sincosn[i].sinNOmegaDelta;
               }
               
               this.sestraResponseBuffer[k] = sum / denominator;
            }
         });
         return this.sestraResponseBuffer;
      }

      /// <summary>
      /// Starts from the unfiltered coefficient count. For real output it subtracts 1 when N is
      /// even and 0.5 when N is odd; e.g. 5 original coefficients give 4 with N = 8 and 4.5 with N
      /// = 9. Complex output keeps the count unchanged.
      /// </summary>
      private double GetDenominatorForResponseSummation(bool real)
      {
         // calculate denominator
         double denominator = this.nOrigCoeff;
         if (real)
         {
            if (this.N % 2 == 0)
            { // In matlab sima, these need to be 0.5. Same as we use to compute ifft. However, in sestra and rectool these don't need to be 0.5, but instead N/2 needs to be reduced by one.
               denominator -= 1;
            }
            else
            {
               denominator -= 0.5;
            }

         }

         return denominator;
      }
   }
}
