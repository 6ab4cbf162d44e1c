/*
 * Evaluates a sum of cosine wave components at one time: each component i adds
 * amplitude[i]·cos(2π·f[i]·t + interpolated phase − phase shift + component phase), over the first
 * numberOfWaveComponents entries of every array.
 */
using System;

namespace MELVENIX.Sesam.RecTool.F2T
{
    public class CosineSummation
    {
        public static double Compute(double time, double[] interpolatedAmplitudes, double[] interpolatedPhases, double[] waveComponentPhaseShifts, double[] waveComponentFrequencies, double[] waveComponentPhases, int numberOfWaveComponents)
        {
            // The frequencies are in cycles per unit time; 2π·t is computed once and scaled per
            // component.
            double arg = 2.0 * Math.PI * time;
            double signal = 0;

            for (int waveComponentNo = 0; waveComponentNo < numberOfWaveComponents; waveComponentNo++)
            {
                signal += interpolatedAmplitudes[waveComponentNo] * Math.Cos(waveComponentFrequencies[waveComponentNo] * arg + interpolatedPhases[waveComponentNo] - waveComponentPhaseShifts[waveComponentNo] + waveComponentPhases[waveComponentNo]);
            }

            return signal;
        }
    }
}
