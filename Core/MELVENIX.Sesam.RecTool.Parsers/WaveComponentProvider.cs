/*
 * Decides whether parsed wave component sets can be treated as FFT bins, and produces either an
 * FFT-gridded or a flat component list. The constructor checks that the first set's frequencies
 * are ordered, evenly spaced and on a zero-origin grid, then checks that every set matches them.
 * The first failed check clears isFFTComponents, records a reason in FailedWaveComponentCriterion
 * and stops. CalculateWaveComponentsFFT or CalculateWaveComponents then replace WaveComponentSets
 * and return the provider itself, and WaveComponentInfo reports the current state.
 */
using System.Numerics;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Fourier;

namespace MELVENIX.Sesam.RecTool.Parsers
{
	public class WaveComponentProvider : IWaveComponents
	{
		/// <summary>
		/// Built fresh on each read; ActualFFTSize and MaximumFFTFrequencyErrorHz stay 0 until
		/// CalculateWaveComponentsFFT runs.
		/// </summary>
		public WaveComponentInfo WaveComponentInfo =>
			new WaveComponentInfo
			{
				IsWaveComponentsDefinedAsFFTComponents = isFFTComponents,
				NumberOfComponents = numberOfWaveComponents,
				NumberOfWaveComponentSets = providedWaveComponentSets.Count,
				ActualFFTSize = actualFFTSize,
				MaximumFFTFrequencyErrorHz = maximumFFTFrequencyErrorHz,
			};

		public string FailedWaveComponentCriterion { get; private set; } = string.Empty;
		public IList<WaveComponentSet> WaveComponentSets { get; private set; } = [];

		private readonly int numberOfWaveComponents;
		private bool isFFTComponents;
		/// <summary>
		/// Stays NaN unless every constructor check passes.
		/// </summary>
		private double waveComponentFFTFrequencySpacingHz = double.NaN;
		private List<WaveComponentSet> providedWaveComponentSets; //The WaveComponentSet list provided in WaveComponentsData
		private double maximumFFTFrequencyErrorHz;
		private int actualFFTSize;
		private readonly IReadOnlyList<IReadOnlyList<double>> providedFrequencySets;

		public WaveComponentProvider(WaveComponentsData waveComponents, double deltaFrequencyTolerance)
		{
			providedWaveComponentSets = waveComponents.WaveComponentSets;
			providedFrequencySets = providedWaveComponentSets.ConvertAll(set => (IReadOnlyList<double>)set.FrequenciesHz);
			numberOfWaveComponents = waveComponents.NumberOfComponents;
			isFFTComponents = true;

			// Only the first set's frequencies serve as the reference grid; the other sets are
			// compared against it at the end.
			double[]? frequencies = providedWaveComponentSets.FirstOrDefault()?.FrequenciesHz;
			if (frequencies == null)
			{
				isFFTComponents = false;
				FailedWaveComponentCriterion += "At least one wave component set is required to interpret the wave components as FFT components. ";
				return;
			}

			if (frequencies.Length < 2)
			{
				isFFTComponents = false;
				FailedWaveComponentCriterion += $"Wave component set with {frequencies.Length} frequency components cannot be interpreted as FFT components. ";
				return;
			}

			for (int i = 1; i < frequencies.Length; i++)
			{
				if (frequencies[i] <= frequencies[i - 1])
				{
					isFFTComponents = false;
					FailedWaveComponentCriterion += "Frequencies must be distinct and sorted in ascending order. ";
					return;
				}
			}

			// The spacing is the slope from MathUtilities.CalculateLinearRegressionSlope over the
			// frequencies, and each neighbouring gap must lie within deltaFrequencyTolerance of
			// it.
			double fundamentalSpacingHz = MathUtilities.CalculateLinearRegressionSlope(frequencies);
			for (int i = 1; i < frequencies.Length; i++)
			{
				double actualSpacingHz = frequencies[i] - frequencies[i - 1];
				if (Math.Abs(actualSpacingHz - fundamentalSpacingHz) > deltaFrequencyTolerance)
				{
					isFFTComponents = false;
					FailedWaveComponentCriterion += FormattableString.Invariant($"Frequencies are not equally spaced. The difference between frequencies {frequencies[i]:E7} and {frequencies[i - 1]:E7} is {actualSpacingHz:E7} which is different from the least-squares frequency spacing {fundamentalSpacingHz:E7}. The specified tolerance is {deltaFrequencyTolerance:E7}. ");
					return;
				}
			}

			foreach (double frequency in frequencies)
			{
				// Each frequency must sit near an integer multiple of the spacing: with spacing
				// 0.01, 0.05 maps to index 5 and passes, while 0.053 also maps to 5, gives 0.05
				// and fails for any tolerance below 0.003.
				double sourceFftIndex = Math.Round(frequency / fundamentalSpacingHz, MidpointRounding.AwayFromZero);
				double sourceGridFrequency = sourceFftIndex * fundamentalSpacingHz;
				if (Math.Abs(frequency - sourceGridFrequency) > deltaFrequencyTolerance)
				{
					isFFTComponents = false;
					FailedWaveComponentCriterion += FormattableString.Invariant($"Frequency {frequency:E7} is not on the zero-origin source FFT grid with spacing {fundamentalSpacingHz:E7}. The specified tolerance is {deltaFrequencyTolerance:E7}. ");
					return;
				}
			}

			foreach (var waveComponentSet in providedWaveComponentSets)
			{
				if (waveComponentSet.FrequenciesHz.Length != frequencies.Length)
				{
					isFFTComponents = false;
					FailedWaveComponentCriterion += "Wave component sets must contain equal frequencies in the same order. ";
					return;
				}

				// Length is checked first, so the L2 difference only ever compares arrays of equal
				// size.
				if (MathUtilities.CalculateL2NormDifference(frequencies, waveComponentSet.FrequenciesHz) > deltaFrequencyTolerance)
				{
					isFFTComponents = false;
					FailedWaveComponentCriterion += "Wave component sets must contain equal frequencies in the same order. ";
					return;
				}
			}

			waveComponentFFTFrequencySpacingHz = fundamentalSpacingHz;
		}

		public int GetNumberOfWaveComponents()
		{
			return numberOfWaveComponents;
		}

		public bool IsWaveComponentsDefinedAsFFTComponents =>
			isFFTComponents;

		public IWaveComponents CalculateWaveComponentsFFT(double dT, int minimumNumberOfTimeSteps)
		{
			// Reset before the check, so a refused request leaves WaveComponentSets empty.
			WaveComponentSets = [];

			if (!isFFTComponents)
				throw new Exception("FFT is requested but wave components are not defined as FFT components.");

			// The FFT size is chosen from all sets' frequencies, the grid spacing, the time step
			// and a minimum step count; the returned worst frequency error is kept for
			// WaveComponentInfo.
			int numberOfSteps = FFTAdapter.CalculateNumberOfTimeStepsForFFT(providedFrequencySets, new FFTLengthRequirements(waveComponentFFTFrequencySpacingHz, dT, minimumNumberOfTimeSteps), out double maximumFFTFrequencyErrorHz);
			this.maximumFFTFrequencyErrorHz = maximumFFTFrequencyErrorHz;
			actualFFTSize = numberOfSteps;

			foreach (var waveComponentSet in providedWaveComponentSets)
			{
				var headingDeg = new double[FFTAdapter.CalculateRealFFTComponentCount(numberOfSteps)];
				var coefficients = new Complex[FFTAdapter.CalculateRealFFTComponentCount(numberOfSteps)];

				// Each provided component goes to its nearest bin, scaled by that bin's weight.
				// Bins with no provided component stay zero, and a later component that lands on
				// the same bin replaces the earlier one.
				for (var i = 0; i < waveComponentSet.Coefficients.Length; i++)
				{
					int fftIndex = FFTAdapter.CalculateNearestBinIndex(waveComponentSet.FrequenciesHz[i], numberOfSteps, dT);
					coefficients[fftIndex] = waveComponentSet.Coefficients[i] * FourierHelpers.DetermineFFTWeight(fftIndex, numberOfSteps);
					headingDeg[fftIndex] = waveComponentSet.HeadingDeg[i];
				}

				// Must run after the bins are filled, because it uses non-zero magnitude to tell
				// provided bins from empty ones.
				AssignMissingHeadingValues(coefficients, headingDeg);

				WaveComponentSet fftWaveComponents = new WaveComponentSet()
				{
					HeadingDeg = headingDeg,
					Coefficients = coefficients,
					FrequenciesHz = FastFourierTransformer.GetFrequenciesReal(numberOfSteps, dT),
					NumberOfTimeSteps = numberOfSteps,
					IsHeadingConstant = waveComponentSet.IsHeadingConstant,
				};
				WaveComponentSets.Add(fftWaveComponents);
			}
			return this;
		}

		public IWaveComponents CalculateWaveComponents()
		{
			// Clearing the flag makes a later CalculateWaveComponentsFFT call throw and makes
			// WaveComponentInfo report non-FFT components.
			isFFTComponents = false;

			// All sets are joined into a single set in provider order, and each component keeps
			// its own heading.
			WaveComponentSets = [
				new WaveComponentSet()
				{
					HeadingDeg = providedWaveComponentSets.SelectMany(x => x.HeadingDeg).ToArray(),
					Coefficients = providedWaveComponentSets.SelectMany(x => x.Coefficients).ToArray(),
					FrequenciesHz = providedWaveComponentSets.SelectMany(x => x.FrequenciesHz).ToArray(),
					IsHeadingConstant = WaveComponentSet.AreHeadingsEqual(providedWaveComponentSets.SelectMany(x => x.HeadingDeg), 0.01),
				}
			];

			return this;
		}

		/// <summary>
		/// Copies the heading of the first bin with non-zero magnitude into every zero-magnitude
		/// bin; for example magnitudes [0, 0, 3, 5] with headings [0, 0, 30, 30] give [30, 30, 30,
		/// 30]. If every bin is zero, the headings stay as they are.
		/// </summary>
		private void AssignMissingHeadingValues(Complex[] coefficients, double[] headingDeg)
		{
			int waveComponentThatHasNonZeroHeading = -1;
			for (int i = 0; i < coefficients.Length; i++)
			{
				if (coefficients[i].Magnitude > 0.0)
				{
					waveComponentThatHasNonZeroHeading = i;
					break;
				}
			}

			if (waveComponentThatHasNonZeroHeading == -1)
				return;

			double providedHeading = headingDeg[waveComponentThatHasNonZeroHeading];

			for (int i = 0; i < coefficients.Length; i++)
			{
				if (coefficients[i].Magnitude == 0.0)
				{
					headingDeg[i] = providedHeading;
				}
			}
		}
	}
}
