/*
 * Turns a beam force result into the forces and axial stress at one beam end. The constructor
 * accepts only beam elements and copies the element number and the component list. It then picks
 * the end's force vector from the result and divides its first entry by the area. The steps must
 * run in that order: ComputeAxialStress reads both Components and EndForces, so it fails if it
 * runs before they are set. Any bad input ends construction with an ApplicationException, so a
 * finished object always has both end forces and axial stress.
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model
{
  public class FiniteElementBeamEndResult : SifApi.AnalysisModel.IFiniteElementBeamEndResult
  {
    public FiniteElementBeamEndResult(SifApi.AnalysisModel.IFiniteElementBeamEnd beamEndIndexAndArea, SifApi.AnalysisModel.IFiniteElementResult beamForceResult)
    {
      // Any element type other than BEAM_ELEMENT throws before a property is set.
      if (beamForceResult.Rdpoints.Ieltyp == CoreDefinitions.SesamFiniteElementType.BEAM_ELEMENT)
      {
        ElementNumber = beamForceResult.Iielno;
        Components    = beamForceResult.Components;
        SetEndForces(beamEndIndexAndArea, beamForceResult);
        ComputeAxialStress(beamEndIndexAndArea);
      }
      else
        throw new ApplicationException("FiniteElementBeamEndResult.FiniteElementBeamEndResult - Only BEAS is applicable for beam end results.");
    }
 
    #region Get methods
    public int ElementNumber { get; }
    public double[] EndForces { get; private set; }
    public double AxialStress { get; private set; }
    public List<FiniteElementResultDescription> Components { get; }
    #endregion

    #region private methods
    void SetEndForces(IFiniteElementBeamEnd beamEndIndexAndArea, IFiniteElementResult beamForceResult) 
    {
      // End 1 takes Results[0] and end 2 takes Results[2], so Results needs at least three
      // entries; Results[1] is never read here.
      switch (beamEndIndexAndArea.Index)
      {
        case 1:
          EndForces = beamForceResult.Results[0].ListA;
          break;
        case 2:
          EndForces = beamForceResult.Results[2].ListA;
          break;
        default:
          throw new ApplicationException("FiniteElementBeamEndResult.FiniteElementBeamEndResult.SetEndForces - Only BEAS beam end index 1 or beam end index 2 is applicable for beam end results.");
      }
    }
    /// <summary>
    /// Only checks that some component has ComponentNumber 1; it then takes EndForces[0] as the
    /// axial force wherever that component sits in the list. For example, EndForces[0] = 500 and
    /// Area = 0.02 give AxialStress = 25000.
    /// </summary>
    void ComputeAxialStress(SifApi.AnalysisModel.IFiniteElementBeamEnd beamEndIndexAndArea)
    {
      var axialForceFound = false;
      foreach (var t in Components)
      {
        if (t.ComponentNumber == 1)
        {
          // A zero or negative area throws here instead of dividing, and it is only checked once
          // an axial component is found.
          if (beamEndIndexAndArea.Area <= 0)
            throw new ApplicationException("FiniteElementBeamEndResult.FiniteElementBeamEndResult.ComputeAxialStress - Beam area is not set, cannot compute axial stress.");
          AxialStress    = EndForces[0] / beamEndIndexAndArea.Area;
          axialForceFound = true;
          break;
        }
      }
      // An empty component list, or one with no component number 1, ends up here.
      if (!axialForceFound)
        throw new ApplicationException("FiniteElementBeamEndResult.FiniteElementBeamEndResult.ComputeAxialStress - Axial force Nxx not found, cannot compute axial stress.");
    }
    #endregion
  }

  public static class FiniteElementBeamEndResultFactory
  {
    public static SifApi.AnalysisModel.IFiniteElementBeamEndResult Create(SifApi.AnalysisModel.IFiniteElementBeamEnd beamEndIndexAndArea, SifApi.AnalysisModel.IFiniteElementResult beamForceResult)
    {
      return new FiniteElementBeamEndResult(beamEndIndexAndArea, beamForceResult);
    }
  }
}
