/*
 * Holds one row of detailed per-load-case results as plain settable properties. They cover the
 * result file, wind inputs, up to two wave systems, and constrained-wave, current, seismic and
 * interface-displacement inputs. They also cover load factors, timing, and the damage with its
 * per-run values. Most inputs have a matching Enabled flag, and members suffixed 2 describe the
 * second wave system. The class does no validation or calculation of its own.
 */
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.DamageResults;
public class DetailedResultsTableRow
{
   public string ResultInputFile { get; set; } = null!;
   
   public double WindSpeed { get; set; }
   
   public double WindDirection { get; set; }
   
   public bool MainWaveDirectionEnabled { get; set; }
   
   public bool MainWaveDirection2Enabled { get; set; }
   
   public double YawError { get; set; }
   
   public double WaterDepthDifference { get; set; }
   
   public string SeaStateDescription { get; set; } = null!;
   
   public int SeaStateFileNumber { get; set; }
   
   /// <summary>
   /// Wave height, zero-crossing period and gamma are kept as text, unlike the numeric wind,
   /// direction and seed values.
   /// </summary>
   public string WaveHeight { get; set; } = null!;
   
   public string WaveHeight2 { get; set; } = null!;
   
   public bool WaveHeightEnabled { get; set; }
   
   public bool WaveHeight2Enabled { get; set; }
   
   public string ZeroCrossingPeriod { get; set; } = null!;
   
   public string ZeroCrossingPeriod2 { get; set; } = null!;
   
   public bool WavePeriodEnabled { get; set; }
   
   public bool WavePeriod2Enabled { get; set; }
   
   public int WaveSpectrum { get; set; }
   
   public int WaveSpectrum2 { get; set; }
   
   public bool SpectrumEnabled { get; set; }
   
   public bool Spectrum2Enabled { get; set; }
   
   public string Spectrum2TextColor { get; set; } = null!;
   
   public string Gamma { get; set; } = null!;
   
   public string Gamma2 { get; set; } = null!;
   
   public bool PeakShapeEnabled { get; set; }
   
   public bool PeakShape2Enabled { get; set; }
   
   public double WaveSeed { get; set; }
   
   public double WaveSeed2 { get; set; }
   
   public bool SeedEnabled { get; set; }
   
   public bool Seed2Enabled { get; set; }
   
   public double WavePeakTime { get; set; }
   
   public bool ConstrainedWaveTimeEnabled { get; set; }
   
   public double WavePeakHeight { get; set; }
   
   public bool ConstrainedWaveHeightEnabled { get; set; }
   
   public double WavePeakPeriod { get; set; }
   
   public bool ConstrainedWavePeriodEnabled { get; set; }
   
   public double MainWaveDirection { get; set; }
   
   public double MainWaveDirection2 { get; set; }
   
   public int CurrentId { get; set; }
   
   public string SeismicAccelerationInputFile { get; set; } = null!;
   
   public string SeismicDisplacementInputFile { get; set; } = null!;
   
   public string WindInputFile { get; set; } = null!;
   
   public string InterfaceDisplacementFile { get; set; } = null!;
   
   public double InterfaceDisplacementRotation { get; set; }
   
   public double WindDataRotation { get; set; }
   
   public double LoadFactorEnvironment { get; set; }
   
   /// <summary>
   /// Gravity and buoyancy factors are strings while the environment factor is a double; the ULS
   /// subclass redeclares the first two as doubles.
   /// </summary>
   public string LoadFactorGravity { get; set; } = null!;
   
   public string LoadFactorBuoyancy { get; set; } = null!;
   
   public double SeastatsSimulationLength { get; set; }

   public bool CurrentIdEnabled { get; set; }
   
   public double DamageData { get; set; }
   
   /// <summary>
   /// LoadCaseName, LoadCaseId, SectionName and PostProcessingFileName have no initializer, so they
   /// stay null until assigned.
   /// </summary>
   public string LoadCaseName { get; set; }
   
   public string LoadCaseId { get; set; }
   
   public double OffsetTime { get; set; }
   
   public double FatigueStopTime { get; set; }

   public double NumberOfOccurrences { get; set; }

   /// <summary>
   /// Starts as null despite the non-nullable type, so it must be assigned before it is enumerated.
   /// </summary>
   public List<double> DamageDataRuns { get; set; } = null!;

   public int Run { get; set; }
   
   public string Member { get; set; } = null!;
   
   public string Position { get; set; } = null!;
   
   public string Joint { get; set; } = null!;
   
   public string Brace { get; set; } = null!;
   
   public string Chord { get; set; } = null!;
   
   public int TimeStep { get; set; }
   
   public string Outcome { get; set; } = null!;
   
   public string SectionName { get; set; }
   
   /// <summary>
   /// Read-only alias that returns whatever PostProcessingFileName holds at the time it is read.
   /// </summary>
   public string FrameworkFileName => PostProcessingFileName;
   
   public string PostProcessingFileName { get; set; }
}
