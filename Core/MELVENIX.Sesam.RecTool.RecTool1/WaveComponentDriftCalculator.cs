/*
 * Computes per-wave-component phase shifts caused by the body's horizontal drift, and the yaw
 * drift series in degrees. The constructor does this setup only when drift correction is requested
 * and the simulation has drift data. It reads drift signals 0 and 1 as x and y offsets, and
 * precomputes each component's wave number from the dispersion relation, using the metadata
 * gravity and water depth, along with the cosine and sine of its heading. The phase methods then
 * give k·(cos θ·x + sin θ·y) at each time index, offset by the first output index. Without drift
 * data they return and leave the span unchanged.
 */
using System;
using System.Linq;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.HydSim.Interfaces;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.RecTool.Sif;

namespace MELVENIX.Sesam.RecTool.RecTool1;

/// <summary>
/// Implements that the yaw drift motions from sima consists of 6 rigid body in
/// the global coordinate system
/// </summary>
public class WaveComponentDriftCalculator
{
    private readonly double[] driftXArray;
    private readonly double[] driftYArray;
    private readonly double[] waveNumbers;
    private readonly double[] cosHeading;
    private readonly double[] sinHeading;
    private readonly double g;
    private readonly double depth;

    /// <summary>
    /// Set only when the constructor has filled the drift and heading arrays; both phase methods
    /// return early otherwise, so those arrays are never read while unset.
    /// </summary>
    private bool hasDrift;

    public WaveComponentDriftCalculator(IHydrodynamicSimulation hydrodynamicSimulation, bool useDriftMotionCorrection, IWaveComponents waveComponentProvider, ResponseDatabase metadata)
    {
        int numberOfComponents = waveComponentProvider.NumberOfComponents;
        double[] frequenciesHz = waveComponentProvider.FrequenciesHz;
        double[] headingDeg = waveComponentProvider.HeadingDeg;
        waveNumbers = new double[numberOfComponents];

        if (useDriftMotionCorrection)
        {
            if (hydrodynamicSimulation.IsDriftMotionDataDefined)
            {
                if (!metadata.Gravity.HasValue || !metadata.WaterDepth.HasValue)
                {
                    // The wave numbers need both depth and gravity, so a missing value stops
                    // construction here instead of in the dispersion call.
                    throw new ArgumentNullException("Gravity or WaterDepth is not provided.");
                }
                g = metadata.Gravity.Value;
                depth = metadata.WaterDepth.Value;

                driftXArray = hydrodynamicSimulation.DriftMotionData.GetSignal(0).ToArray();
                driftYArray = hydrodynamicSimulation.DriftMotionData.GetSignal(1).ToArray();
                cosHeading = new double[numberOfComponents];
                sinHeading = new double[numberOfComponents];
                for (int iFreq = 0; iFreq < numberOfComponents; iFreq++)
                {
                    // Converts Hz to rad/s for the dispersion relation, e.g. 0.1 Hz becomes about
                    // 0.628 rad/s.
                    double frequencyRadiansPerSecond = 2 * Math.PI * frequenciesHz[iFreq];
                    waveNumbers[iFreq] = Dispersion.GetWaveNumber(depth, g, frequencyRadiansPerSecond);
                    (double sinHeadingI, double cosHeadingI) = Math.SinCos(MathUtilities.DegToRad(headingDeg[iFreq]));
                    cosHeading[iFreq] = cosHeadingI;
                    sinHeading[iFreq] = sinHeadingI;
                }

                hasDrift = true;
            }
        }
    }

    public void CalculatePhaseShiftFromDrift(
        IHydrodynamicSimulation hydrodynamicSimulation,
        IWaveComponents waveComponentProvider,
        int numberOfTimesteps,
        int firstIndexTimeOutput,
        Span<double> phaseShifts)
    {
        if (!hasDrift)
        {
            return;
        }
        int numberOfComponents = waveComponentProvider.NumberOfComponents;
        for (int ti = 0; ti < numberOfTimesteps; ti++)
        {
            // Each time step owns a contiguous block of numberOfComponents values, e.g. with 3
            // components step 2 writes indices 6 to 8, so the span must hold numberOfTimesteps ×
            // numberOfComponents values.
            CalculatePhaseShiftFromDrift(ti, hydrodynamicSimulation, waveComponentProvider, firstIndexTimeOutput, phaseShifts.Slice(ti * numberOfComponents, numberOfComponents));
        }
    }

    public void CalculatePhaseShiftFromDrift(
        int ti,
        IHydrodynamicSimulation hydrodynamicSimulation,
        IWaveComponents waveComponentProvider,
        int firstIndexTimeOutput,
        Span<double> phaseShifts)
    {
        if (!hasDrift)
        {
            return;
        }
        var nComp = waveNumbers.Length;

        // The drift signals start at the first simulation sample, so output step ti reads sample
        // ti + firstIndexTimeOutput, e.g. step 0 with offset 100 reads sample 100.
        var driftX = driftXArray[ti + firstIndexTimeOutput];
        var driftY = driftYArray[ti + firstIndexTimeOutput];

        for (int iComp = 0; iComp < nComp; iComp++)
        {
            // Wave number times the drift projected onto the component's travel direction; e.g.
            // heading 0°, k = 0.05 rad/m and driftX = 10 m give 0.5 rad.
            phaseShifts[iComp] = waveNumbers[iComp] * (cosHeading[iComp] * driftX + sinHeading[iComp] * driftY);
        }
    }

    public double[] GetYawDriftTimeSeries(IHydrodynamicSimulation hydrodynamicSimulation, bool useDriftMotionCorrection, int numberOfTimesteps, int firstIndexTimeOutput)
    {
        if (useDriftMotionCorrection)
        {
            if (!hydrodynamicSimulation.IsDriftMotionDataDefined)
            {
                // Drift correction was requested although the simulation has no drift data.
                throw new Exception("Inconsistent input. Should not get here.");
            }
            // Signal 5 is converted from radians to degrees over its full length, not only the
            // output window.
            return hydrodynamicSimulation.DriftMotionData.GetSignal(5).Select(x => MathUtilities.RadToDeg(x)).ToArray();
        }
        else
        {
            // Without correction the yaw is zero, and the array covers the offset plus the output
            // steps, so indexing with ti + firstIndexTimeOutput stays in range.
            return new double[numberOfTimesteps + firstIndexTimeOutput];
        }
    }

}
