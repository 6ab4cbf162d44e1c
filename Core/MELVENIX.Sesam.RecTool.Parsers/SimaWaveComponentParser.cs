/*
 * Reads a V2 wave-component text file into WaveComponentsData and groups the components by
 * heading. Parse checks the version line, then reads a four-value transform line and a declared
 * component count. Each data row of period, amplitude, heading and phase becomes a complex
 * coefficient at frequency 1/period. Rows are bucketed by heading rounded to whole degrees, and
 * each bucket becomes one WaveComponentSet in first-seen order. Any read or parse failure is
 * rethrown as one exception that names the file.
 */
using System.Globalization;
using System.Numerics;
using MELVENIX.Sesam.RecTool.Core;

namespace MELVENIX.Sesam.RecTool.Parsers
{
	public static class SimaWaveComponentParser
	{
		public static WaveComponentsData Parse(string fileName)
		{
			if (!File.Exists(fileName))
				throw new FileNotFoundException($"The file {fileName} does not exist.");

			int componentSetCount = 0;
			StreamReader? streamReader = null;
			// Maps a rounded heading to a set index. Indices are handed out as 0, 1, 2 in
			// first-seen order, which the final loop relies on when it reads
			// waveComponentSetMap[i].
			Dictionary<int, int> headingToWaveComponentSetIndexMap = [];
			Dictionary<int, List<WaveComponentRealImag>> waveComponentSetMap = [];
			int numberOfComponents = 0;
			try
			{
				streamReader = Commons.FileHelper.StreamReaderWithRetry(fileName, 20);
				if (ParserHelpers.GetCleanLineThrowIfNull(streamReader.ReadLine()).ToLowerInvariant() != "v2")
					throw new Exception("Wrong file version. Must be V2.");

				var globalTransform = ParserHelpers.GetCleanLineThrowIfNull(streamReader.ReadLine()).Split(' ');
				double scaleFactorAmplitude = 1;
				double scaleFactorAmplitudeAdditionalTerm = 0;
				double scaleFactorFrequency = 1;
				double scaleFactorHeading = 0;
				if (globalTransform != null)
				{
					// Both amplitude-side factors are stored negated, so a transform line starting
					// with 1 and 0 gives phi = -phase; for example phase 90 with amplitude 2
					// yields real 0 and imaginary -2.
					scaleFactorAmplitude = -double.Parse(globalTransform[0], NumberStyles.Float, CultureInfo.InvariantCulture);
					scaleFactorAmplitudeAdditionalTerm = -double.Parse(globalTransform[1], NumberStyles.Float, CultureInfo.InvariantCulture);
					scaleFactorFrequency = double.Parse(globalTransform[2], NumberStyles.Float, CultureInfo.InvariantCulture);
					scaleFactorHeading = double.Parse(globalTransform[3], NumberStyles.Float, CultureInfo.InvariantCulture);
				}
				numberOfComponents = int.Parse(ParserHelpers.GetCleanLineThrowIfNull(streamReader.ReadLine()), NumberStyles.Integer, CultureInfo.InvariantCulture);
				int parsedNumberOfComponents = 0;
				while (!streamReader.EndOfStream)
				{
					var line = ParserHelpers.GetCleanLineThrowIfNull(streamReader.ReadLine()).Split(' ');
					if(line.Length >= 4) // Continue loop if the amount of components has changed, but there are still some information left like headers
					{
						double directionDeg = double.Parse(line[2], NumberStyles.Float, CultureInfo.InvariantCulture);
						directionDeg = MathUtilities.NormalizeAngleDeg(scaleFactorFrequency * directionDeg + scaleFactorHeading);
						// The rounded value is only the grouping key: 44.6 and 45.4 both round to
						// 45 and share a set, while directionDeg keeps the unrounded value.
						int directionRounded = (int)Math.Round(directionDeg);
						if(!headingToWaveComponentSetIndexMap.TryGetValue(directionRounded, out int currentWaveComponentSetIndex))
						{
							currentWaveComponentSetIndex = componentSetCount;
							headingToWaveComponentSetIndexMap.Add(directionRounded, currentWaveComponentSetIndex);
							componentSetCount++;
						}
						// Rows with fewer than four fields never reach this point and are not
						// counted toward the declared total.
						double phi = double.Parse(line[3], NumberStyles.Float, CultureInfo.InvariantCulture);
						phi = scaleFactorAmplitudeAdditionalTerm + scaleFactorAmplitude * phi;

						double amplitude = double.Parse(line[1], NumberStyles.Float, CultureInfo.InvariantCulture);
						double period = double.Parse(line[0], NumberStyles.Float, CultureInfo.InvariantCulture);

						// Phase is treated as degrees; frequency is 1/period, so a period of 10
						// gives 0.1.
						var waveComponent = new WaveComponentRealImag()
						{
							real = amplitude * Math.Cos(phi* Math.PI / 180),
							imag = amplitude * Math.Sin(phi * Math.PI / 180),
							frequency = 1 / period,
							directionDeg = directionDeg,
						};

						if (waveComponentSetMap.TryGetValue(currentWaveComponentSetIndex, out List<WaveComponentRealImag>? waveComponentList))
						{
							// We are reading the hydro file the weird wrong way around: it is sorted by heading first and then by frequency second
							// If we just add this as we go, the frequency in the list will also be sorted.
							waveComponentList.Add(waveComponent);
						}
						else
						{
							waveComponentSetMap.Add(currentWaveComponentSetIndex, [waveComponent]);
						}

						parsedNumberOfComponents++;
					}
				}

				// The declared count must equal the number of accepted rows; a mismatch throws
				// here and is wrapped by the catch below.
				if (numberOfComponents != parsedNumberOfComponents)
					throw new Exception($"The number of wave components read does not match the number of wave components stated in the file '{fileName}'.");
			}
			catch (Exception exception)
			{
				throw new Exception($"Unable to successfully read file '{fileName}'. {exception.Message}");
			}
			finally
			{
				if (streamReader != null)
					streamReader.Close();
			}

			var waveComponentSets = new List<WaveComponentSet>();
			// Indexing by i works because the keys run contiguously from 0; each set keeps its
			// rows in file order.
			for (int i = 0; i < waveComponentSetMap.Count; i++)
			{
				// IsHeadingConstant is true because every component in a set shares one rounded
				// heading.
				waveComponentSets.Add(new WaveComponentSet()
				{
					HeadingDeg = waveComponentSetMap[i].Select(wc => wc.directionDeg).ToArray(),
					FrequenciesHz = waveComponentSetMap[i].Select(wc => wc.frequency).ToArray(),
					Coefficients = waveComponentSetMap[i].Select(wc => new Complex(wc.real, wc.imag)).ToArray(),
					IsHeadingConstant = true, // Reading a .sima file always results in constant wave heading in a given component, the function AssignMissingHeadingValues is just a "fix" for now
				});
			}
			return new WaveComponentsData()
			{
				WaveComponentSets = waveComponentSets,
				NumberOfComponents = numberOfComponents
			};
		}

		private struct WaveComponentRealImag
		{
			public double directionDeg;
			public double real;
			public double imag;
			public double frequency;
		}
	}
}
