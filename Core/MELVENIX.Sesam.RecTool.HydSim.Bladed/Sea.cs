using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Parsers;

namespace MELVENIX.Sesam.RecTool.HydSim.Bladed
{
    /// <summary>
    /// A record that represents the data contained in a Wavetank (.sea) file.
    /// </summary>
    public record SeaFile
    {
        /// <summary>
        /// Gets or sets the source software or application that generated the SEA file.
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// Gets or sets the unique identifier or timestamp for the SEA file test.
        /// </summary>
        public DateTime Identifier { get; set; }
        /// <summary>
        /// Gets or sets the duration of the wave signal in seconds.
        /// </summary>
        public double Duration { get; set; }
        /// <summary>
        /// Gets or sets the unit of frequency used in the SEA file; can include: 'Hz', 'RPM', '1E-3 Hz', 'kHz', 'microHz', 'min','mHz', 'uHz'.
        /// </summary>
        public string FUnit { get; set; }
        /// <summary>
        /// Gets or sets the unit of direction or heading angle in SEA file; can include 'deg', 'rad'.
        /// </summary>
        public string DUnit { get; set; }
        /// <summary>
        /// Gets or sets the heading convention used in the SEA file; can include 'cart', naut'.
        /// </summary>
        public string DConv { get; set; }
        /// <summary>
        /// Gets or sets the seed value for random number generation.
        /// </summary>
        public int Seed { get; set; }
        /// <summary>
        /// Gets or sets the method used to assign amplitudes; can include 'fixed', 'peaks', 'random'.
        /// </summary>
        public string AmpMethod { get; set; }
        /// <summary>
        /// Gets or sets the method used to assign phases; can include 'fixed', 'random'.
        /// </summary>
        public string PhaseMethod { get; set; }
        /// <summary>
        /// Gets or sets the method used to assign directions; can include 'fixed' (denoted as '1'), 'rose' (denoted as '2'), 'noname' (denoted as '3').
        /// </summary>
        public string DirMethod { get; set; }
        /// <summary>
        /// Gets a list of frequency components, including their amplitudes, phases, and headings.
        /// </summary>
        public List<Component> Components { get; } = new List<Component>();

        //Method to convert SeaFile object to WaveComponentsData
        public WaveComponentsData ToWaveComponentData(double? startTime)
        {
            // All components go into a single set; its heading flag tells whether every heading
            // agrees within 0.01.
            WaveComponentsData waveComponentData = new WaveComponentsData();

            List<double> headings = new List<double>();
            List<System.Numerics.Complex> complexWaveAmplitudes = new List<System.Numerics.Complex>();
            List<double> angularFrequencies = new List<double>();
            waveComponentData.NumberOfComponents = 0;

            foreach (Component comp in Components)
            {
                // Each phase is moved forward by 2*pi*f*t0 so the coefficients refer to the
                // recording start; a null start time gives no shift. E.g. f = 0.1 Hz, t0 = 5 s
                // adds pi radians.
                double adjustedPhase = comp.Phase + (2.0 * Math.PI * comp.Frequency * startTime.GetValueOrDefault());
                headings.Add(comp.HeadingDeg);
                // Amplitude and phase become one complex number A*(cos p + i sin p), so the phase
                // is carried in the coefficient.
                complexWaveAmplitudes.Add(new Complex(comp.Amplitude * Math.Cos(adjustedPhase), comp.Amplitude * Math.Sin(adjustedPhase)));
                // Despite the list name, the values stored are the component frequencies in Hz, as
                // read from the file.
                angularFrequencies.Add(comp.Frequency);
                waveComponentData.NumberOfComponents++;
            }

            waveComponentData.WaveComponentSets.Add(new WaveComponentSet() { HeadingDeg = headings.ToArray(), Coefficients = complexWaveAmplitudes.ToArray(), FrequenciesHz = angularFrequencies.ToArray(),
                                                                                IsHeadingConstant = WaveComponentSet.AreHeadingsEqual(headings, headingTolerance: 0.01)});
            waveComponentData.Duration = this.Duration;

            return waveComponentData;
        }
    }

    /// <summary>
    /// Represents a wave component with a specific frequency, amplitude, and heading.
    /// </summary>
    public record Component
    {
        /// <summary>
        /// Gets or sets the frequency of the wave component in Hertz.
        /// </summary>
        public double Frequency { get; set; }
        /// <summary>
        /// Gets or sets the amplitude of the wave component in meters.
        /// </summary>
        public double Amplitude { get; set; }
        /// <summary>
        /// Gets or sets the heading direction of the wave component in degrees.
        /// </summary>
        public int HeadingDeg { get; set; }
        /// <summary>
        /// Gets or sets the phase of the wave component in radians.
        /// </summary>
        public double Phase { get; set; }
    }

    /// <summary>
    /// Provides methods for parsing SEA files and converting them to <see cref="SeaFile"/> objects.
    /// </summary>
    public static class SeaFileParser
    {
        private const string Cart = "cart";     //Cartesian coordinate system
        private const string Naut = "naut";     //Nautical coordinate system
        public static SeaFile Parse(string filePath)
        {
            SeaFile seaFile = new SeaFile();
            bool readingComponents = false;

            foreach (var rawLine in File.ReadLines(filePath))
            {
                string line = rawLine.Trim();
                if (string.IsNullOrEmpty(line)) continue;

                // Everything after this marker is read as component lines; header keys that come
                // later are treated as components and rejected.
                if (line.Equals("components:", StringComparison.OrdinalIgnoreCase))
                {
                    readingComponents = true;
                    continue;
                }

                if (!readingComponents)
                {
                    int sepIndex = line.IndexOf(':');
                    // Header lines without a colon are skipped quietly rather than rejected.
                    if (sepIndex == -1) continue;

                    string key = line.Substring(0, sepIndex).Trim().ToLowerInvariant();
                    string value = line.Substring(sepIndex + 1).Trim();

                    switch (key)
                    {
                        case "source":
                            seaFile.Source = value;
                            break;
                        case "identifier":
                            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var id))
                                seaFile.Identifier = id;
                            break;
                        case "duration":
                            // Only whole seconds parse here; a decimal duration fails TryParse and
                            // leaves Duration at 0.
                            if (int.TryParse(value, out var dur))
                                seaFile.Duration = dur;
                            break;
                        case "funit":
                            // Frequencies are used as Hz without conversion, so any other unit is
                            // rejected instead of being converted.
                            if (value.ToLower() != "hz")
                                throw new FormatException("Only Hz is supported for 'funit' field in the SEA file.");
                            seaFile.FUnit = value;
                            break;
                        case "dunit":
                            if (value.ToLower() != "rad")
                                throw new FormatException("Only radians are supported for 'dunit' field in the SEA file.");
                                    seaFile.DUnit = value;
                            break;
                        case "dconv":
                            seaFile.DConv = value;
                            break;
                        case "seed":
                            if (int.TryParse(value, out var seed))
                                seaFile.Seed = seed;
                            break;
                        case "amp method":
                            seaFile.AmpMethod = value;
                            break;
                        case "phase method":
                            seaFile.PhaseMethod = value;
                            break;
                        case "dir method":
                            seaFile.DirMethod = value;
                            break;
                    }
                }
                else
                {
                    // Parse component lines
                    string[] parts = line.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

                    if (parts.Length != 4)
                        throw new FormatException($"Invalid component line: {line}");

                    if (
                        double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double freq)  &&
                        double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double amp) &&
                        double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double headingRad) &&
                        double.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out double phase)
                        )
                    {
                        // The heading is converted with the DConv read so far, so 'dconv' must
                        // appear before 'components:' or parsing throws.
                        var headingDeg = ConvertHeadingToSimaEquivalentDeg(seaFile.DConv, headingRad);

                        Component component = new Component()
                        {
                            Frequency = freq,
                            Amplitude = amp,
                            HeadingDeg = (int)Math.Round(headingDeg),
                            Phase = phase
                        };
                        seaFile.Components.Add(component);
                    }
                    else { throw new FormatException($"Unable to parse component values in line: {line}"); }
                }
            }

            return seaFile;
        }

        #region Private Methods
        /// <summary>
        /// Converts a heading in radians to an equivalent heading in degrees based on the specified coordinate system.
        /// </summary>
        /// <param name="dconv">The coordinate system used for the heading.</param>
        /// <param name="headingRad">The heading value in radians.</param>
        /// <returns>The heading value in degrees, normalized to the range [0, 360).</returns>
        /// <exception cref="FormatException">Thrown when an unsupported or missing coordinate system is specified.</exception>
        private static double ConvertHeadingToSimaEquivalentDeg(string dconv, double headingRad)
        {
            double headingDeg;
            if (!string.IsNullOrEmpty(dconv))
            {
                if (dconv.Equals(SeaFileParser.Cart, StringComparison.OrdinalIgnoreCase))
                {
                    // The cartesian heading is turned by pi, so a wave at 0 rad gives 180 degrees.
                    headingDeg = MathUtilities.RadToDeg(headingRad + Math.PI);
                }
                else if (dconv.Equals(SeaFileParser.Naut, StringComparison.OrdinalIgnoreCase))
                {                      
                    // The nautical heading is negated, so 90 degrees comes out as -90 and is
                    // normalised to 270.
                    headingDeg = MathUtilities.RadToDeg(-headingRad);
                }
                else
                    throw new FormatException("Unsupported 'dconv' value: " + dconv);
            }
            else
                throw new FormatException("Missing 'dconv' field in the SEA file.");

            // Normalize to [0, 360)
            headingDeg %= 360.0;
            // C# % keeps the sign of the dividend, so negative results are shifted up to fall in
            // [0, 360).
            if (headingDeg < 0) headingDeg += 360.0;

            return headingDeg;
        }
        #endregion
    }
}
