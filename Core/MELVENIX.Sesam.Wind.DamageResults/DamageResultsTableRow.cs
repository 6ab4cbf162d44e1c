/*
 * Builds one row of a fatigue damage results table from a FatDam result. GenerateTableRow finds
 * the damage entry with the largest Scaled value through the two GetMostDamaging helpers, looks up
 * its load case among the model's wave-wind combinations by UniqueId, and copies that case's
 * identity and environment onto the row. It also copies the beam, joint and hotspot location and
 * the caller's damage sum. Each static method catches its own exceptions, logs them through Log
 * and returns a default instead of throwing.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using MELVENIX.Sesam.Wind.Logger;
using SesamWindFatigueResults;
using SesamWindModel;
using DamageData = SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspotDamageData;

namespace MELVENIX.Sesam.Wind.DamageResults;
public class DamageResultsTableRow
{
   public KeyValuePair<DamageLocation, List<(EnvironmentData, double)>> damageData;

	 /// <summary>
	 /// One logger for the class, named after the declaring type found by reflection from the
	 /// static initializer.
	 /// </summary>
	 private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
	 public double WindSpeedData { get; set; }
	 public double WaveDirection { get; set; }

	 
	 public double YawError { get; set; }

	 public double WaterDepthDifference { get; set; }
	 
	 public string SeaStateDescription { get; set; } = null!;

	 public string ElementName { get; set; } = null!;
	 
	 public string FrameworkElementName { get; set; } = null!;
	 
	 public int PositionNr { get; set; }
	 
	 public string SideDescription { get; set; } = null!;
	 
	 public string JointName { get; set; } = null!;
	 
	 public string LoadCaseName { get; set; } = null!;
	 
	 public string LoadCaseId { get; set; } = null!;
	 
	 public int HotspotNr { get; set; }

	 public double DamageData { get; set; }

	 public List<Damage> Damages { get; set; } = null!;
	 
	 public List<double> DamageLifetime { get; set; } = null!;

	 /// <summary>
	 /// Returns the yaw error, water depth difference, sea state text and wind speed of the
	 /// combination whose UniqueId equals the LoadCase of the highest-Scaled damage; for example
	 /// Scaled 0.2, 0.7, 0.5 on cases A, B, C selects B. No match gives (0, 0, empty, 0) without
	 /// logging. An empty Damages list makes Last throw, which is logged and gives the same
	 /// default.
	 /// </summary>
	 private static (double YawError, double WaterDepthDifference, string SeaStateDescription, double WindSpeed) GetMostDamagingYawErrorWaterDepthDifferenceSeaStateWindSpeed(FatDam result, SesamWindExtensionSetUpWaveWindCombination[] modelWaveWindCombinations)
	 {
		 try 
		 {
			 // OrderBy is stable, so among equal top Scaled values Last takes the one latest in
			 // list order.
			 var lcId = result.Damages.OrderBy(x=>x.Scaled).Last().LoadCase;
			 var mostDamagingLoadCase = modelWaveWindCombinations.FirstOrDefault(lc => lc.UniqueId == lcId);
			 if (mostDamagingLoadCase != null) return (mostDamagingLoadCase.YawError,mostDamagingLoadCase.WaterDepthDifference,mostDamagingLoadCase.SeaStateDescription,mostDamagingLoadCase.WindSpeed);
		 }
		 catch (Exception e) 
		 {
			 Log.Error("GetMostDamagingYawErrorWaterDepthDifferenceSeaStateWindSpeed Exception: ", e);
		 }
		 return (0,0,string.Empty,0);
	 }

	 /// <summary>
	 /// Returns results in (mostDamagingLoadCaseId, mostDamagingLoadCaseName)
	 /// </summary>
	 public static (string,string)  GetMostDamagingLoadCaseIdAndName(FatDam result, SesamWindExtensionSetUpWaveWindCombination[] modelWaveWindCombinations)
	 {
		 try 
		 {
			 var lcId = result.Damages.OrderBy(x=>x.Scaled).Last().LoadCase;
			 // When no combination has this UniqueId the name is null; the ! only silences the
			 // compiler, so a real id can come back with a null name.
			 var mostDamagingLoadCase = modelWaveWindCombinations.FirstOrDefault(lc => lc.UniqueId == lcId)?.Name!;
			 return (lcId,  mostDamagingLoadCase);
		 }
		 catch (Exception e) 
		 {
			 Log.Error(MethodBase.GetCurrentMethod()?.Name + " Exception: ", e);
		 }
		 return (string.Empty, string.Empty);
	 }

	 /// <summary>
	 /// Returns the WindSpeed of the entry with the highest Damage, or 0 after logging if the
	 /// sequence is empty or enumeration fails.
	 /// </summary>
	 public static double GetMostDangerousWindSpeed(IEnumerable<DamageData> damageData)
	 {
		 try 
		 {
			 return damageData.OrderBy(x=>x.Damage).Last().WindSpeed;
		 }
		 catch (Exception e) 
		 {
			 Log.Error(MethodBase.GetCurrentMethod()?.Name + " Exception: ", e);
		 }
		 return 0;
	 }

	 /// <summary>
	 /// Returns null after logging if any step throws, so callers need a null check despite the
	 /// non-nullable return type.
	 /// </summary>
	 public static DamageResultsTableRow GenerateTableRow(FatDam result, double damageSum, SesamWindExtensionSetUpWaveWindCombination[] modelWaveWindCombinations)
	 {
		 try 
		 {
			 var environmentData = new ConcurrentBag<(EnvironmentData, double)>();
			 // The relative position is formatted with the invariant culture so the key text does
			 // not depend on the machine's locale.
			 var damageLocation = new DamageLocation(result.Beam, 0, result.Side, result.RelPos.ToString(CultureInfo.InvariantCulture), result.Hotsp);
			 var data = new KeyValuePair<DamageLocation, List<(EnvironmentData, double)>>(damageLocation, environmentData.ToList());
			 var (mostDamagingLoadCaseId, mostDamagingLoadCaseName) = GetMostDamagingLoadCaseIdAndName(result, modelWaveWindCombinations);
			 var (mostDamagingYawError, mostDamagingWaterDepthDifference, mostDamagingSeaState, mostDamagingWindSpeed) = GetMostDamagingYawErrorWaterDepthDifferenceSeaStateWindSpeed(result, modelWaveWindCombinations);
			 // RunSum is copied into a new list, so DamageLifetime is separate from result,
			 // whereas Damages below is the same list object as result.Damages.
			 var runSum = new List<double>();
			 foreach (var run in result.RunSum)
			     runSum.Add(run);
			 return new DamageResultsTableRow
			 {
				 LoadCaseName = mostDamagingLoadCaseName,
				 LoadCaseId = mostDamagingLoadCaseId, 
				 YawError = mostDamagingYawError,
				 WaterDepthDifference = mostDamagingWaterDepthDifference,
				 SeaStateDescription = mostDamagingSeaState, 
				 WindSpeedData = mostDamagingWindSpeed ,
				 ElementName = DamageResultsManager.MakeSureBeamNameIsNotNone(result.Beam, result.FWBeam),
				 FrameworkElementName = result.FWBeam,
				 PositionNr = result.Pos,
				 SideDescription = result.Side,
				 JointName = result.Joint,
				 HotspotNr = result.Hotsp,
				 DamageData = damageSum,
				 DamageLifetime = runSum,
				 Damages = result.Damages,
				 damageData = data
			 };
		 }
		 catch (Exception e) 
		 {
			 Log.Error(MethodBase.GetCurrentMethod()?.Name + " Exception: ", e);
		 }

		 return null!;
	 }
}
