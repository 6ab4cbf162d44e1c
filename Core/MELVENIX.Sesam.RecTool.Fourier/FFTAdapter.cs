/*
 * Chooses the length of a real FFT so that every wave-component frequency maps to its own
 * nonnegative-frequency bin, and reports the largest frequency shift this mapping causes.
 * CalculateNumberOfTimeStepsForFFT validates the requirements and frequency sets first. It then
 * rounds the minimum length up to a whole number of source frequency spacings and passes that
 * length to TryCalculateProjectionErrors. That method checks each set separately and keeps the
 * largest error. A frequency's bin is f·N·dT rounded away from zero.
 */
using MELVENIX.Sesam.RecTool.Core;
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.RecTool.Fourier;

/// <summary>
/// These are the inputs to the FFT length choice. The constructor stores them unchecked;
/// ValidateParameters rejects nonpositive or non-finite values when the length is computed.
/// </summary>
public readonly struct FFTLengthRequirements
{
    public FFTLengthRequirements(
        double sourceFrequencySpacingHz,
        double dT,
        int minimumNumberOfTimeSteps)
    {
        SourceFrequencySpacingHz = sourceFrequencySpacingHz;
        DT = dT;
        MinimumNumberOfTimeSteps = minimumNumberOfTimeSteps;
    }

    public double SourceFrequencySpacingHz { get;}
    public double DT { get;}
    public int MinimumNumberOfTimeSteps { get; }
}

public static class FFTAdapter
{
    /// <summary>
    /// The interleaved buffer size halved gives the number of nonnegative-frequency bins. N=8 gives
    /// 10/2 = 5 bins (0..4), and N=7 gives 8/2 = 4 bins.
    /// </summary>
    public static int CalculateRealFFTComponentCount(int sampleCount)
    {
        return FourierHelpers.CalculateFFTBufferSize(sampleCount) / 2;
    }

    public static int CalculateNearestBinIndex(double frequencyHz, int numberOfTimeSteps, double dT)
    {
        // f·N·dT is f divided by the bin spacing 1/(N·dT). Example: f=0.3 Hz, N=100, dT=0.1 s
        // gives 3.0, so bin 3. The checked cast throws OverflowException when the rounded value
        // does not fit in an int.
        return checked((int)Math.Round(frequencyHz * numberOfTimeSteps * dT, MidpointRounding.AwayFromZero));
    }

    public static int CalculateNumberOfTimeStepsForFFT(
        IReadOnlyList<IReadOnlyList<double>> frequencySets,
        FFTLengthRequirements requirements,
        out double maximumFrequencyErrorHz)
    {
        ArgumentNullException.ThrowIfNull(frequencySets);
        ValidateParameters(frequencySets, requirements);

        double sourceFrequencySpacingHz = requirements.SourceFrequencySpacingHz;
        double dT = requirements.DT;
        int minimumNumberOfTimeSteps = requirements.MinimumNumberOfTimeSteps;

        // This is the number of samples whose bin spacing equals the source spacing. Example:
        // dT=0.1 s and spacing 0.05 Hz give 1/(0.005) = 200.
        double fundamentalSpacingSamples = 1.0 / (dT * sourceFrequencySpacingHz);
        // The minimum length is rounded up to a whole number of source spacings, with a 1e-12
        // tolerance passed along. Example: minimum 450 with 200 samples per spacing gives 2.25,
        // then 3, so the length is 600.
        double sourceMultiple = MathUtilities.TolerantCeiling(
            minimumNumberOfTimeSteps / fundamentalSpacingSamples, 1e-12);
        int snappedNumberOfTimeSteps = checked((int)Math.Round(
            sourceMultiple * fundamentalSpacingSamples,
            MidpointRounding.AwayFromZero));
        // Max keeps the result at or above the requested minimum even if rounding the product
        // lands just below it.
        int numberOfTimeSteps = Math.Max(minimumNumberOfTimeSteps, snappedNumberOfTimeSteps);

        // A false result means that, within one set, two frequencies rounded to the same bin or a
        // bin fell outside 0..count−1. Both cases end in this exception.
        if (!TryCalculateProjectionErrors(
            frequencySets,
            numberOfTimeSteps,
            dT,
            out maximumFrequencyErrorHz))
        {
            throw new InvalidOperationException(
                $"Wave-component frequencies project to the same FFT bin for FFT length {numberOfTimeSteps}.");
        }

        return numberOfTimeSteps;
    }

    /// <summary>
    /// Frequency sets are checked independently, so two sets may share bins. An empty outer list
    /// returns true with an error of 0. Apart from the null check, the inputs are not validated
    /// here.
    /// </summary>
    public static bool TryCalculateProjectionErrors(
        IReadOnlyList<IReadOnlyList<double>> frequencySets,
        int numberOfTimeSteps,
        double dT,
        out double maximumFrequencyErrorHz)
    {
        ArgumentNullException.ThrowIfNull(frequencySets);

        int fftFrequencyCount = CalculateRealFFTComponentCount(numberOfTimeSteps);
        double fftFrequencySpacingHz = 1.0 / (numberOfTimeSteps * dT);
        maximumFrequencyErrorHz = 0.0;

        foreach (IReadOnlyList<double> frequencySet in frequencySets)
        {
            if (!TryCalculateProjectionErrors(
                frequencySet,
                numberOfTimeSteps,
                fftFrequencyCount,
                fftFrequencySpacingHz,
                dT,
                out double setMaximumFrequencyErrorHz))
            {
                return false;
            }

            maximumFrequencyErrorHz = Math.Max(
                maximumFrequencyErrorHz,
                setMaximumFrequencyErrorHz);
        }

        return true;
    }

    private static bool TryCalculateProjectionErrors(
        IReadOnlyList<double> frequencies,
        int numberOfTimeSteps,
        int fftFrequencyCount,
        double fftFrequencySpacingHz,
        double dT,
        out double maximumFrequencyErrorHz)
    {
        // Occupied bins are tracked per set only, which is why duplicates are rejected within a
        // set and not across sets.
        var occupiedBins = new HashSet<int>();
        maximumFrequencyErrorHz = 0.0;

        foreach (double frequency in frequencies)
        {
            double targetBin = frequency * numberOfTimeSteps * dT;
            int waveBinIndex = CalculateNearestBinIndex(frequency, numberOfTimeSteps, dT);

            // The unsigned cast turns a negative index into a large value, so one comparison
            // rejects both negative and too-large bins.
            if ((uint)waveBinIndex >= (uint)fftFrequencyCount)
                return false;

            if (!occupiedBins.Add(waveBinIndex))
                return false;

            // The error is the distance in bins times the bin spacing. Example: a target of 3.4
            // rounds to bin 3, giving an error of 0.4·spacing Hz.
            double frequencyErrorHz = Math.Abs(targetBin - waveBinIndex) * fftFrequencySpacingHz;
            maximumFrequencyErrorHz = Math.Max(maximumFrequencyErrorHz, frequencyErrorHz);
        }

        return true;
    }
    /// <summary>
    /// Each set must be non-null and nondecreasing (equal neighbours pass). Every frequency must be
    /// finite, nonnegative and at most the Nyquist frequency 1/(2·dT); for example, dT=0.1 s allows
    /// up to 5 Hz.
    /// </summary>
    private static void ValidateFrequencySets(
        IReadOnlyList<IReadOnlyList<double>> frequencySets,
        double dT)
    {
        ArgumentNullException.ThrowIfNull(frequencySets);

        if (!double.IsFinite(dT) || dT <= 0.0)
            throw new ArgumentOutOfRangeException(nameof(dT), "The time step must be finite and positive.");

        if (frequencySets.Count == 0)
            throw new ArgumentException("At least one frequency set is required.", nameof(frequencySets));

        double nyquistFrequencyHz = 1.0 / (2.0 * dT);

        foreach (IReadOnlyList<double> frequencySet in frequencySets)
        {
            if (frequencySet is null)
                throw new ArgumentException("Frequency sets must not contain null sets.", nameof(frequencySets));

            double previousFrequency = double.NegativeInfinity;

            for (int i = 0; i < frequencySet.Count; i++)
            {
                double frequency = frequencySet[i];

                if (!double.IsFinite(frequency) || frequency < 0.0)
                    throw new ArgumentOutOfRangeException(nameof(frequencySets), "Frequencies must be finite and non-negative.");

                if (frequency < previousFrequency)
                    throw new ArgumentException("Frequencies in each set must be sorted in ascending order.", nameof(frequencySets));

                if (frequency > nyquistFrequencyHz)
                    throw new InvalidOperationException($"Wave-component frequency {frequency} Hz exceeds the Nyquist frequency {nyquistFrequencyHz} Hz for dT={dT} s.");

                previousFrequency = frequency;
            }
        }
    }

    /// <summary>
    /// Scalar requirements are checked before the frequency sets, so a bad spacing, dT or minimum
    /// is reported before any problem with the frequencies.
    /// </summary>
    private static void ValidateParameters(
        IReadOnlyList<IReadOnlyList<double>> frequencySets,
        FFTLengthRequirements requirements)
    {
        double sourceFrequencySpacingHz = requirements.SourceFrequencySpacingHz;
        double dT = requirements.DT;
        int minimumNumberOfTimeSteps = requirements.MinimumNumberOfTimeSteps;

        if (!double.IsFinite(sourceFrequencySpacingHz) ||
            sourceFrequencySpacingHz <= 0.0)
        {
            throw new ArgumentOutOfRangeException(
                nameof(sourceFrequencySpacingHz),
                "The source frequency spacing must be finite and positive.");
        }

        if (!double.IsFinite(dT) || dT <= 0.0)
        {
            throw new ArgumentOutOfRangeException(
                nameof(dT),
                "The time step must be finite and positive.");
        }

        if (minimumNumberOfTimeSteps <= 0)
        {
            throw new ArgumentOutOfRangeException(
                nameof(minimumNumberOfTimeSteps),
                "The minimum number of time steps must be positive.");
        }

        ValidateFrequencySets(frequencySets, dT);
    }
}
