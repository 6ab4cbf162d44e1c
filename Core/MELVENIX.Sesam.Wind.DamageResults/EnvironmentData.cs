/*
 * Describes one load case's environment: wind speed and direction, wave direction, height, period
 * and seed, plus a name and unique id, all set by the constructor.
 */
namespace MELVENIX.Sesam.Wind.DamageResults;

[Serializable]
public class EnvironmentData
{
 public EnvironmentData(double windSpeed, double windDirection, double waveDirection, string waveHeight, string wavePeriod, double waveSeed, string name, string uniqueId)
 {
  WindSpeed = windSpeed;
  WindDirection = windDirection;
  WaveDirection = waveDirection;
  WaveHeight = waveHeight;
  WavePeriod = wavePeriod;
  WaveSeed = waveSeed;
  Name = name;
  UniqueId = uniqueId;
 }
 
 /// <summary>
 /// Only WindDirection and UniqueId can be changed from outside after construction.
 /// </summary>
 public double WindSpeed { get; private set; }
 
 public double WindDirection { get; set; }

 public double WaveDirection { get; private set; }

 public string WaveHeight { get; private set; }

 public string WavePeriod { get; private set; }

 public double WaveSeed { get; private set; }

 public string Name { get; private set; }

 public string UniqueId { get; set; }
}
