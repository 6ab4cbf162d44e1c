using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.RecTool.Parsers
{
    /// <summary>
    /// Caries the discrete Fourier series of the wave elevation waves.
    /// </summary>
    public interface IWaveComponents
    {
        /// <summary>
        /// Gets the wave amplitudes in the same order as the wave frequencies and headings.
        /// </summary>
        double[] Amplitudes { get => WaveComponentSets.SelectMany(x => x.Coefficients).Select(c => c.Magnitude).ToArray(); }

        /// <summary>
        /// Gets the wave phases (in rad) in the same order as the wave frequencies and headings.
        /// </summary>
        double[] Phases { get => WaveComponentSets.SelectMany(x => x.Coefficients).Select(c => c.Phase).ToArray(); }

        /// <summary>
        /// Gets the wave frequencies (in Hz) in the same order as the wave frequencies and headings.
        /// </summary>
        double[] FrequenciesHz { get => WaveComponentSets.SelectMany(x => x.FrequenciesHz).ToArray(); }

        /// <summary>
        /// Gets the wave headings (in deg) in the same order as the wave frequencies and headings.
        /// </summary>
        double[] HeadingDeg { get => WaveComponentSets.SelectMany(x => x.HeadingDeg).ToArray(); }
       
        /// <summary>
        /// Gets the wave component sets: all with the same headings and frequencies from 0 to number of wave components defined.
        /// </summary>
        IList<WaveComponentSet> WaveComponentSets { get; }

        /// <summary>
        /// True when the components fit the frequency vector of an FFT; see WaveComponentInfo for
        /// the FFT size and frequency error.
        /// </summary>
        bool IsWaveComponentsDefinedAsFFTComponents { get; }

        /// <summary>
        /// Gets the information about the time series from which the wave component spectrum was computed.
        /// </summary>
        WaveComponentInfo WaveComponentInfo { get; }

        /// <summary>
        /// Gets the number of wave components.
        /// </summary>
        int NumberOfComponents { get => WaveComponentSets.Sum(x => x.NumberOfComponents); }
    }
}
