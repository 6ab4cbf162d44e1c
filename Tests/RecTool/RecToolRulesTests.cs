/*
 * Checks the reconstruction building blocks one by one, on small inputs whose answers can be
 * worked out by hand. These are the forward real FFT and its in-place inverse, the inverse
 * transformer applying a transfer function, the choice of FFT length, the SIMA force, motion, wave
 * and wave-component parsers, periodic interpolation, the dispersion relation and angle
 * normalisation. Input files go into a temporary folder that Dispose removes.
 */
using System.Globalization;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Fourier;
using MELVENIX.Sesam.RecTool.Interpolation;
using MELVENIX.Sesam.RecTool.Parsers;
using Microsoft.Extensions.Logging.Abstractions;

namespace Tests.RecTool;

/// <summary>Response reconstruction rules: transforms, SIMA parsers, interpolation and core helpers.</summary>
public sealed class RecToolRulesTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own folder.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("rectool").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    private string Write(string name, IEnumerable<string> lines)
    {
        var path = Path.Combine(folder, name);
        File.WriteAllLines(path, lines);
        return path;
    }

    /// <summary>
    /// The "R" format with the invariant culture writes doubles that round-trip exactly with a dot
    /// as the separator, so the parsers read back the exact values on any machine culture.
    /// </summary>
    private static string Line(params double[] values) => string.Join(" ", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));

    [Fact]
    public void RealFftHasTheBinsComputedByHandAndItsInverseGivesTheSignalBack()
    {
        const int n = 16;
        // The signal has a mean of 3, a cosine of amplitude 2 in bin 2 and a sine of amplitude 1
        // in bin 5, over 16 samples.
        var signal = Enumerable.Range(0, n).Select(i => 3 + 2 * Math.Cos(2 * Math.PI * 2 * i / n) + Math.Sin(2 * Math.PI * 5 * i / n)).ToArray();

        var (real, imaginary) = new FastFourierTransformer().TransformReal(signal);

        // Real input gives n/2 + 1 = 9 bins, from 0 up to the Nyquist bin.
        Assert.Equal(n / 2 + 1, real.Length);
        Assert.Equal(3.0 * n, real[0], 9);   // mean times N: the forward transform is unscaled
        Assert.Equal(1.0 * n, real[2], 9);   // a cosine of amplitude 2 gives N in its bin
        Assert.Equal(-n / 2.0, imaginary[5], 9); // a sine of amplitude 1 gives -N/2 (negative exponent)
        Assert.Equal(0.0, real[3], 9);

        // The real and imaginary parts are interleaved into n + 2 doubles. The inverse writes the
        // signal over the first n entries, and since the forward transform is unscaled, the
        // inverse must include the 1/N factor.
        var packed = new double[n + 2];
        for (int k = 0; k < real.Length; k++)
        {
            packed[2 * k] = real[k];
            packed[2 * k + 1] = imaginary[k];
        }
        InverseFastFourierTransformer.ComputeReal(n, packed);
        for (int i = 0; i < n; i++)
        {
            Assert.Equal(signal[i], packed[i], 9);
        }
    }

    [Fact]
    public void ResponseToAWaveComponentIsTheWaveTimesTheTransferFunctionAtItsFrequency()
    {
        const int n = 32;
        const double dt = 0.25, amplitude = 1.5;
        // Three cycles over 32 samples fall in bin 3. With a spacing of 1/(32·0.25) = 0.125 Hz,
        // that bin is at 0.375 Hz.
        var wave = Enumerable.Range(0, n).Select(i => amplitude * Math.Cos(2 * Math.PI * 3 * i / n)).ToArray();
        var (real, imaginary) = new FastFourierTransformer().TransformReal(wave);
        var coefficients = real.Zip(imaginary, (re, im) => new System.Numerics.Complex(re, im)).ToArray();
        var frequencies = FastFourierTransformer.GetFrequenciesReal(n, dt);
        // The band from 0 to 10 Hz takes in every bin, since Nyquist here is 2 Hz.
        var everyFrequency = new InterpolationSmoothingConfiguration { LowerFrequency = 0, UpperFrequency = 10 };

        var transformer = new InverseFastFourierTransformer(n);
        transformer.Init(coefficients, frequencies, everyFrequency);
        // Transfer function 2i at every frequency: twice the wave, a quarter period ahead.
        var transfer = Enumerable.Repeat(new System.Numerics.Complex(0, 2), 3).ToArray();
        var response = new double[n + 2];
        // The transfer function is a constant 2i at 0, 1 and 2 Hz, so interpolation also gives 2i
        // at 0.375 Hz. Then 2i·1.5·e^{iωt} has the real part -3·sin(ωt).
        transformer.ComputeReal(transfer, [0.0, 1.0, 2.0], response, everyFrequency);

        for (int i = 0; i < n; i++)
        {
            Assert.Equal(-2 * amplitude * Math.Sin(2 * Math.PI * 3 * i / n), response[i], 9);
        }
        // Init refuses frequencies given in descending order.
        Assert.Throws<ArgumentException>(() => transformer.Init(coefficients, frequencies.Reverse().ToArray(), everyFrequency));
    }

    [Fact]
    public void FftLengthIsAWholeMultipleOfTheComponentSpacingAndComponentsSharingABinAreRefused()
    {
        var requirements = new FFTLengthRequirements(sourceFrequencySpacingHz: 0.01, dT: 0.1, minimumNumberOfTimeSteps: 1500);

        // 1 / (0.1 s * 0.01 Hz) = 1000 samples a spacing; 1500 rounds up to two spacings.
        Assert.Equal(2000, FFTAdapter.CalculateNumberOfTimeStepsForFFT([[0.01, 0.02, 0.03]], requirements, out double error));
        // The components 0.01, 0.02 and 0.03 Hz lie exactly on bins of spacing 1/(2000·0.1) =
        // 0.005 Hz, so the frequency error is zero.
        Assert.Equal(0.0, error, 12);
        // 400 steps of 0.1 s give a spacing of 0.025 Hz, and 0.25 / 0.025 = 10.
        Assert.Equal(10, FFTAdapter.CalculateNearestBinIndex(0.25, 400, 0.1));
        // 0.01 and 0.01001 Hz differ by far less than one bin spacing, so they would share a bin.
        Assert.Throws<InvalidOperationException>(() => FFTAdapter.CalculateNumberOfTimeStepsForFFT([[0.01, 0.01001]], requirements, out _));
    }

    [Fact]
    public void SimaForceFileTurnsBodyForcesToGlobalAxesAndItsLowPassKeepsOnlyTheSlowComponent()
    {
        const int n = 64;
        const double dt = 0.5, period = n * dt;
        // One node at (1, 2, -10); forces in body axes; the body is turned 90 degrees about z.
        var lines = new List<string> { "1 1", "1 2 -10", "0 0 0" };
        var slow = new double[n];
        for (int i = 0; i < n; i++)
        {
            double t = i * dt;
            // The slow part has a mean of 100 and one cycle over the record. The fast part has 20
            // cycles, that is 20/period Hz. Each line holds the time, then Fx as slow plus fast,
            // four zeros, and Mz as 7.
            slow[i] = 100 + 10 * Math.Sin(2 * Math.PI * t / period);
            double fast = 5 * Math.Sin(2 * Math.PI * 20 * t / period);
            lines.Add(Line(t, slow[i] + fast, 0, 0, 0, 0, 7));
        }
        var rotation = LinearAlgebra.Get3x3TransformationMatrix(Math.PI / 2, 0, 0);

        var parser = new SimaForceParser(Write("forces.txt", lines), rotation);
        Assert.Equal(n, parser.GetNumberOfTimeInstants());
        Assert.Equal(dt, parser.GetDeltaT(), 12);
        parser.Initialize(0, (n - 1) * dt);

        // global = transpose(R) * local: a body x force lies along global -y.
        var first = parser.GetForceHistory().First();
        Assert.Equal(0.0, first[0], 9);
        // At t = 0 the fast sine is zero, so global y is just -slow[0] = -100.
        Assert.Equal(-(slow[0] + 0), first[1], 9);
        // A turn about z leaves the z moment of 7 unchanged.
        Assert.Equal(7.0, first[5], 9);
        Assert.Equal(new[] { 1.0, 2.0, -10.0 }, parser.GetCoordinates(0));

        // A cutoff of 5/period lies between the slow 1/period and the fast 20/period, so filtering
        // removes the fast part and keeps the mean and the slow sine.
        parser.ApplyLowPassFilter(cutOffFrequency: 5 / period, WindowFunctionType.None, 0);
        for (int i = 0; i < n; i++)
        {
            Assert.Equal(-slow[i], parser.GetSignal(i, 0, 1), 6);
        }
    }

    [Fact]
    public void SimaParsersRejectMissingFilesAndForcesNotGivenInBodyAxes()
    {
        // A missing file is refused when the parser is constructed, not later.
        Assert.Throws<FileNotFoundException>(() => new SimaForceParser(Path.Combine(folder, "none.txt"), LinearAlgebra.IdentityMatrix3x3));
        Assert.Throws<FileNotFoundException>(() => new SimaMotionParser(Path.Combine(folder, "none.txt")));

        var global = new SimaForceParser(Write("global.txt", ["1 1", "0 0 0", "1 0 0", Line(0, 1, 2, 3, 4, 5, 6), Line(1, 1, 2, 3, 4, 5, 6)]), LinearAlgebra.IdentityMatrix3x3);
        // This file is accepted at construction and refused only at Initialize.
        var error = Assert.ThrowsAny<Exception>(() => global.Initialize(0, 1));
        Assert.Contains("body-fixed", error.Message);
    }

    [Fact]
    public void SimaMotionFileGivesAnglesInRadiansWithinTheRequestedTimes()
    {
        // The comment and blank lines are skipped. Each data row holds the time, surge, sway and
        // heave, then roll, pitch and yaw in degrees.
        var path = Write("motions.txt", ["# time surge sway heave roll pitch yaw", "", Line(0, 1, 2, 3, 90, 0, 0), Line(1, 1.5, 2, 3, 0, 180, 0), Line(2, 2, 2, 3, 0, 0, -45)]);

        var parser = new SimaMotionParser(path);
        Assert.Equal(3, parser.GetNumberOfTimeInstants());
        // The range from 0.5 to 2 keeps the rows at times 1 and 2.
        parser.Initialize(0.5, 2);

        Assert.Equal(new[] { 1.0, 2.0 }, new[] { parser.GetInitialTime(), parser.GetFinalTime() });
        Assert.Equal(new[] { 1.5, 2.0 }, parser.GetSignal(0));
        // A pitch of 180 degrees at t = 1 gives π, and a yaw of -45 degrees at t = 2 gives -π/4.
        Assert.Equal(Math.PI, parser.GetSignal(4).First(), 12);
        Assert.Equal(-Math.PI / 4, parser.GetSignal(5).Last(), 12);
    }

    [Fact]
    public void SimaWaveFileGivesTheMainHeadingAndTheElevationWithinTheRequestedTimesAndRefusesAnOffsetOrigin()
    {
        string[] header = ["# number of waves, lowest and highest frequency", "3,0.1,2.0", "30", "0,0", "1"];
        var parser = new SimaWaveParser(Write("wave.txt", [.. header, Line(0, 0.5), Line(0.5, 1.5), Line(1, -0.25), Line(1.5, 2)]));
        Assert.Equal(4, parser.GetNumberOfTimeInstants());

        // The range from 0.5 to 1.0 keeps the samples at 0.5 and 1.
        parser.Initialize(0.5, 1.0);
        Assert.Equal(30.0, parser.GetHeadingDeg());
        Assert.Equal(new[] { 1.5, -0.25 }, parser.GetSignal());
        Assert.Equal(0.5, parser.GetDeltaT(), 12);

        string[] offset = ["3,0.1,2.0", "30", "10,0", "1"];
        // The origin 10,0 is refused as soon as the file is read.
        Assert.ThrowsAny<Exception>(() => new SimaWaveParser(Write("offset.txt", [.. offset, Line(0, 0.5)])));
    }

    [Fact]
    public void SimaWaveComponentFileGroupsComponentsByHeadingAndChecksTheirCount()
    {
        // V2; global transform (phase factor and term, both negated, so "-1 0" keeps the phase; direction factor 1;
        // heading offset 0); the count; then period, amplitude, direction and phase (degrees) a component.
        string[] lines = ["V2", "-1 0 1 0", "3", Line(10, 2, 0, 90), Line(5, 1, 0, 0), Line(8, 0.5, 45, 180)];
        // Components are grouped by direction: the two at 0 degrees form one set and the one at 45
        // degrees forms the other.
        var data = SimaWaveComponentParser.Parse(Write("components.txt", lines));

        Assert.Equal(3, data.NumberOfComponents);
        Assert.Equal(2, data.WaveComponentSets.Count);
        var ahead = data.WaveComponentSets[0];
        // Periods of 10 s and 5 s give 0.1 and 0.2 Hz, in the order the components are listed.
        Assert.Equal(new[] { 0.1, 0.2 }, ahead.FrequenciesHz);
        Assert.Equal(0.0, ahead.Coefficients[0].Real, 12);
        Assert.Equal(2.0, ahead.Coefficients[0].Imaginary, 12);   // amplitude 2 at phase 90 degrees
        Assert.Equal(45.0, data.WaveComponentSets[1].HeadingDeg[0], 12);
        // Amplitude 0.5 at a phase of 180 degrees gives a real part of -0.5.
        Assert.Equal(-0.5, data.WaveComponentSets[1].Coefficients[0].Real, 12);

        var miscounted = Write("miscounted.txt", ["V2", "-1 0 1 0", "4", Line(10, 2, 0, 90)]);
        // The count says 4 but only one component line follows.
        Assert.Contains("does not match", Assert.ThrowsAny<Exception>(() => SimaWaveComponentParser.Parse(miscounted)).Message);
    }

    [Fact]
    public void PeriodicHeadingInterpolationWrapsAcrossTheFullCircle()
    {
        // The headings 330, 30 and 90 carry the values 4, 1 and 7 over a 360-degree period, and
        // they are not given in ascending order.
        var interpolation = new InterpolationPeriodic([330, 30, 90], [4, 1, 7], 360);

        Assert.Equal(1.0, interpolation.GetValueAt(30), 12);
        // -30 wraps to 330, where the value is 4.
        Assert.Equal(4.0, interpolation.GetValueAt(-30), 12);
        Assert.Equal(4.0, interpolation.GetValueAt(60), 12);          // halfway 30..90
        Assert.Equal(4 / 3.0 + 2 / 3.0, interpolation.GetValueAt(10), 12); // 2/3 of the 330..30 gap
        // 345 is 15 of the 60 degrees from 330 to 30: 4·0.75 + 1·0.25 = 3.25.
        Assert.Equal(4 * 0.75 + 0.25, interpolation.GetValueAt(345), 12);
        // -30 is brought into the period starting at 0 by adding one full turn.
        Assert.Equal(330.0, InterpolationHelpers.GetModuloPeriod(-30, 0, 360), 12);
    }

    [Fact]
    public void WaveNumbersSolveTheDispersionRelationAndNonPositiveDepthIsRefused()
    {
        const double g = 9.81;
        Assert.Equal(1.0 / g, Dispersion.GetWaveNumber(1000, g, 1.0), 6);  // deep water: k = omega^2 / g
        double k = Dispersion.GetWaveNumber(10, g, 0.5);
        // In finite depth the wave number satisfies ω² = g·k·tanh(k·h); with ω = 0.5 that is
        // 0.25/g.
        Assert.Equal(0.25 / g, k * Math.Tanh(k * 10), 6);
        // A zero frequency gives a zero wave number.
        Assert.Equal(0.0, Dispersion.GetWaveNumber(10, g, 0));
        Assert.ThrowsAny<Exception>(() => Dispersion.GetWaveNumber(-1, g, 1.0));
        // 190 degrees is brought to -170 by subtracting one full turn.
        Assert.Equal(-170.0, MathUtilities.NormalizeAngleDeg(190), 9);
    }
}
