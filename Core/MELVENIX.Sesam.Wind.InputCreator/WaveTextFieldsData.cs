/*
 * Holds one set of wave input settings: which fields are enabled, an integer spectrum choice,
 * arrays of heights, periods and peak shapes, and a count kept as text.
 */
namespace MELVENIX.Sesam.Wind.InputCreator;
public class WaveTextFieldsData
{
    /// <summary>
    /// These labels are compile-time constants shared by the class, not stored per instance.
    /// </summary>
    public const string WaveHeightText = "Wave Height";
    public const string WavePeriodText = "Wave Period";
    public const string PeakShapeText = "Peak Shape";
    public bool SpectrumEnabled { get; set; }
    public bool SpectrumUserDefinedInFile { get; set; }
    public int WaveSpectrum { get; set; }
    public bool WaveHeightEnabled { get; set; }
    public bool WavePeriodEnabled { get; set; }
    public bool PeakShapeEnabled { get; set; }
    public double[] Heights { get; set; }
    public double[] Periods { get; set; }
    public double[] PeakShapes { get; set; }
    public string NumberOfWaveText { get; set; }
    /// <summary>
    /// Assigns each argument to its property with no checks, so null arrays or arrays of differing
    /// lengths are accepted; arrays are kept by reference, so the caller's later edits show
    /// through.
    /// </summary>
    public WaveTextFieldsData(bool spectrumEnabled, bool spectrumUserDefinedInFile, int waveSpectrum, bool waveHeightEnabled, bool wavePeriodEnabled, bool peakShapeEnabled, double[] heights, double[] periods, double[] peakShapes, string numberOfWaveText)
    {
        SpectrumEnabled = spectrumEnabled;
        SpectrumUserDefinedInFile = spectrumUserDefinedInFile;
        WaveSpectrum = waveSpectrum;
        WaveHeightEnabled = waveHeightEnabled;
        WavePeriodEnabled = wavePeriodEnabled;
        PeakShapeEnabled = peakShapeEnabled;
        Heights = heights;
        Periods = periods;
        PeakShapes = peakShapes;
        NumberOfWaveText = numberOfWaveText;
    }
}
