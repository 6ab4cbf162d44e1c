/*
 * Computes hot-spot fatigue damage for one check point in two calls. SetHotSpotFinalResults stores
 * rainflow cycle counts and time step information. ComputeDamage then asks
 * EffectiveStressRangeFactory for a calculator that matches the chosen effective stress method and
 * stores its result in the inherited FatigueDamage. GetDamage hands out a copy of that list. The
 * flag that ComputeDamage checks lives in the base data class, so calling ComputeDamage before
 * SetHotSpotFinalResults leaves FatigueDamage untouched.
 */
using System.Collections.Generic;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

#nullable enable

public class FatigueCheckPointHotSpotDamageComputer
  : FatigueCheckPointHotSpotDamageComputerData , IFatigueCheckPointHotSpotDamageComputer
{
  /// <summary>
  /// Result point indices, passed unchanged to each calculator the factory creates.
  /// </summary>
  private readonly List<int> _internalResultPointIndex;

  /// <summary>
  /// Used only in the multi-deviation equivalent stress branch, together with _gamma.
  /// </summary>
  private readonly SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod
  _equivalentStressMethod;
  private readonly double _gamma; // Constant: gamma = 1
  /// <summary>
  /// Cycle counts from the last SetHotSpotFinalResults call; null until then.
  /// </summary>
  private List<List<IRainflowCycleCount>> _rainflowCycleCounts;

  /// <summary>Constructor</summary>
  public FatigueCheckPointHotSpotDamageComputer
  (
    List<int>                        internalResultPointIndex,
    SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod
  )
  {
    _internalResultPointIndex = internalResultPointIndex;
    _equivalentStressMethod = sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod;
    _gamma = 1.0;
  } // FatigueCheckPointHotSpotDamageComputer

  // Properties
  public SesamFatigueHotSpotEffectiveStressMethodS4341 Method {get; set;}
  /// <summary>
  /// Passed to the calculator only in the in-plane shear branch; the multi-deviation branch passes
  /// _gamma instead.
  /// </summary>
  public double Alpha {get; set;}

  // Methods
  public void SetHotSpotFinalResults
  (
    List<List<IRainflowCycleCount>> rainflowCycleCounts,
    ITimeStepInformation            hotSpotTimeStepInformation
  )
  {
    _rainflowCycleCounts = rainflowCycleCounts;
    HotSpotTimeStepInformation = hotSpotTimeStepInformation;
    // The flag is set last and enables ComputeDamage; a second call replaces both stored inputs.
    IsHotSpotTimeStepInformationSet = true;
  } // SetHotSpotFinalResults
  public void ComputeDamage
  (
    SesamFatigueHotSpotEffectiveStressMethod method,
    string                                   institution,
    string                                   name,
    ISnCurveLibrary                          snCurveLibrary,
    double                                   thicknessCorrectionFactor
  )
  {
    // Without stored time step information nothing is computed, and any earlier FatigueDamage
    // stays as it was.
    if ( IsHotSpotTimeStepInformationSet )
    {
      // The method argument only selects the branch; the calculator receives the Method property.
      // A value that matches neither branch leaves FatigueDamage unchanged.
      if (method == SesamFatigueHotSpotEffectiveStressMethod
            .SesamFatigueHotSpotInPlaneShearStress )
      {
        FatigueDamage = EffectiveStressRangeFactory
                       .Create
                        (
                          _internalResultPointIndex,
                          Method,
                          Alpha
                        )
                       .ComputeDamage
                        (
                          institution,
                          name,
                          snCurveLibrary,
                          thicknessCorrectionFactor,
                          HotSpotTimeStepInformation,
                          _rainflowCycleCounts
                        );
      }
      else if (method == SesamFatigueHotSpotEffectiveStressMethod
                           .SesamFatigueHotSpotMultiDeviationEquivalentStress )
      {
        FatigueDamage = EffectiveStressRangeFactory
                       .Create
                        (
                          _internalResultPointIndex,
                          Method,
                          _gamma,
                          _equivalentStressMethod
                        )
                       .ComputeDamage
                        (
                          institution,
                          name,
                          snCurveLibrary,
                          thicknessCorrectionFactor,
                          HotSpotTimeStepInformation,
                          _rainflowCycleCounts
                        );
      }
    }
  } // ComputeDamage


  public List<(int, double[])> GetDamage
  (
  )
  {
    // Returns a shallow copy, so callers can't reorder the stored list, but the double arrays
    // inside are shared. If FatigueDamage was never assigned, the List copy constructor throws
    // ArgumentNullException.
    return new List<(int, double[])>(FatigueDamage);
  } // GetDamage
} // FatigueCheckPointHotSpotDamageComputer
