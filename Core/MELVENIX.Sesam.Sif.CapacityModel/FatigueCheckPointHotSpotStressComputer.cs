/*
 * Selects and computes the stresses used for hot-spot extrapolation at one hot-spot node. It
 * routes each request to averaged or linearly interpolated level stresses, based on the
 * interpolation type, patch type and action type held in the shared extrapolation data. The
 * constructor builds the patch geometry once and writes its average element thickness into that
 * shared data object. Callers must assign the transformed weld normal lines before asking for any
 * stresses, because both stress methods read them through a getter that throws until then. The
 * second-order method also passes the level stresses through a stress curve that reads them out at
 * half and one-and-a-half element thickness.
 */
using System.Collections.Generic;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.CapacityModel;
using System;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public class FatigueCheckPointHotSpotStressComputer : IFatigueCheckPointHotSpotStressComputer
  {
    /// <summary>
    /// The patch geometry must be created before the thickness assignment, because the thickness is
    /// read from it; the assignment goes through the caller's extrapolation data object, so anyone
    /// sharing that object sees it.
    /// </summary>
    public FatigueCheckPointHotSpotStressComputer(int hotSpotNode, SesamFatigueElementCheck elementCheck, IFatigueCheckPointHotSpotFiniteElementData fatigueCheckPointHotSpotFiniteElementData, SortedDictionary<int, List<ElementLevelEntry>> elementLevels, List<int> internalResultPointIndex, IFatigueExtrapolateData fatigueExtrapolateData, SesamCoreContext sesamCoreContext)
    {
      _elementCheck = elementCheck;
      _elementLevels = elementLevels;
      _internalResultPointIndex = internalResultPointIndex;
      _fatigueExtrapolateData = fatigueExtrapolateData;
      // Starts unassigned, so the getter throws until the setter has run once.
      IsTransformedWeldNormalLinesNotAssigned = true;
      _fatigueCheckPointHotSpotPatchGeometry = FatigueCheckPointHotSpotPatchGeometryFactory.Create(hotSpotNode, _fatigueExtrapolateData, _elementLevels, fatigueCheckPointHotSpotFiniteElementData, sesamCoreContext);
      _fatigueExtrapolateData.ElementThicknessAtHotSpot = _fatigueCheckPointHotSpotPatchGeometry.AverageElementThicknessAtHotSpot;
    }

    /// <summary>
    /// Write-once: the first set stores the value (a null counts as assigned) and clears the flag,
    /// and every later set is ignored without error, so replacing the lines needs a new computer.
    /// </summary>
    public SortedDictionary<int, ITransformedWeldNormalLine> TransformedWeldNormalLines
    {
      get
      {
        if(!IsTransformedWeldNormalLinesNotAssigned) { return _transformedWeldNormalLines; }

        throw new ApplicationException("FatigueCheckPointHotSpotStressComputer.TransformedWeldNormalLines - Transformed weld normal lines are not assigned");
      }
      set
      {
        if (IsTransformedWeldNormalLinesNotAssigned)
        {
          IsTransformedWeldNormalLinesNotAssigned = false;
          _transformedWeldNormalLines = value;
        }
      }
    }

    /// <summary>
    /// Reads negatively: true means the lines have not been assigned yet.
    /// </summary>
    public bool IsTransformedWeldNormalLinesNotAssigned { get; private set; }

    /// <summary>
    /// CONSTANT averages for either surface patch type. LINEAR first requires the element check to
    /// pass the validity check. It then averages for a SURFACE_LINE patch or the FORMULA_5_4_3
    /// action type, and interpolates linearly only for a SURFACE_POINT patch under any other action
    /// type. Mid-thickness patches and other interpolation types throw.
    /// </summary>
    public SortedDictionary<int, List<double[]>> GetStressesForExtrapolation(ITimeStepAndResult result)
    {
      if (_fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotInterpolationType == SesamFatigueHotSpotInterpolationType.CONSTANT)
      {
        if (_fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType.SURFACE_LINE || _fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType.SURFACE_POINT)
        {
          return LevelStressComputer.ComputeAveragedStresses(TransformedWeldNormalLines, _internalResultPointIndex, _elementCheck, _elementLevels, result);
        }

        throw new ApplicationException("FatigueCheckPointHotSpotStressComputer.GetStressesForExtrapolation - Unknown patch type = " + _fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType.ToString());
      }

      if (_fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotInterpolationType == SesamFatigueHotSpotInterpolationType.LINEAR)
      {
        if (CheckIfThisIsValidElementCheckForLinearInterpolation(_elementCheck) == false)
        {
          throw new ApplicationException("FatigueCheckPointHotSpotStressComputer.GetStressesForExtrapolation - Illegal interpolation type = " + _fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotInterpolationType.ToString() + " for the chosen element check = " + _elementCheck.ToString());
        }

        if (_fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType.SURFACE_LINE || _fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType.SURFACE_POINT)
        {
          if(_fatigueExtrapolateData.SesamFatigueHotSpotActionType == SesamFatigueHotSpotType.FORMULA_5_4_3 || _fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType.SURFACE_LINE)
          {
            return LevelStressComputer.ComputeAveragedStresses(TransformedWeldNormalLines, _internalResultPointIndex, _elementCheck, _elementLevels, result);
          }
          // Only a SURFACE_POINT patch with a non-FORMULA_5_4_3 action reaches here, and the patch
          // geometry's distance to the xy-plane is passed as the extra input for interpolation.
          return LevelStressInterpolatedComputer.ComputeLinearInterpolatedStresses(TransformedWeldNormalLines, _internalResultPointIndex, _elementCheck, _elementLevels, _fatigueCheckPointHotSpotPatchGeometry.DistanceToTheXyPlane, result);
        }        
        throw new ApplicationException("FatigueCheckPointHotSpotStressComputer.GetStressesForExtrapolation - Unknown patch type = " + _fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType.ToString());
      }
      throw new ApplicationException("FatigueCheckPointHotSpotStressComputer.GetStressesForExtrapolation - Unknown interpolation type = " + _fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotInterpolationType.ToString());
    }

    /// <summary>
    /// A MID_THICKNESS_LINE patch is always averaged whatever the interpolation type, so it skips
    /// the element check validity test. CONSTANT with MID_THICKNESS_POINT is also averaged, and
    /// LINEAR with MID_THICKNESS_POINT is interpolated first. Every other combination, including
    /// CONSTANT with a surface patch, falls through to the final NotImplementedException.
    /// </summary>
    public (SortedDictionary<int, List<double[]>> LevelStresses, List<double> ResultPoints) GetSecondOrderStressesForExtrapolation(ITimeStepAndResult result)
    {
      if (_fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotInterpolationType == SesamFatigueHotSpotInterpolationType.CONSTANT || _fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType.MID_THICKNESS_LINE)
      {
        if(_fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType.MID_THICKNESS_LINE || _fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType.MID_THICKNESS_POINT)
        {
          var surfaceStress = LevelStressComputer.ComputeAveragedStresses(TransformedWeldNormalLines, _internalResultPointIndex, _elementCheck, _elementLevels, result);
          // A new curve is built on each call from the average thickness and the extrapolation
          // dimensions; it throws if the thickness is not positive or there are fewer than four
          // dimensions.
          var fatigueCheckPointStressCurve = FatigueCheckPointStressCurveFactory.Create(_fatigueCheckPointHotSpotPatchGeometry.AverageElementThicknessAtHotSpot, _fatigueExtrapolateData.Dimensions);
          var resultPoints = fatigueCheckPointStressCurve.ResultPoints;
          // Result points come from the same curve instance, so they match the points the stresses
          // are read out at.
          return (fatigueCheckPointStressCurve.GetStressesAtReadOutPoints(surfaceStress), resultPoints);
        }        
      }
      if (_fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotInterpolationType == SesamFatigueHotSpotInterpolationType.LINEAR)
      {
        if (CheckIfThisIsValidElementCheckForLinearInterpolation(_elementCheck) == false)
        {
          throw new ApplicationException("FatigueCheckPointHotSpotStressComputer.GetStressesForExtrapolation - Illegal interpolation type = " + _fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotInterpolationType.ToString() + " for the chosen element check = " + _elementCheck.ToString());
        }
        if (_fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType.MID_THICKNESS_POINT)
        {
          var surfaceStress = LevelStressInterpolatedComputer.ComputeLinearInterpolatedStresses(TransformedWeldNormalLines, _internalResultPointIndex, _elementCheck, _elementLevels, _fatigueCheckPointHotSpotPatchGeometry.DistanceToTheXyPlane, result);
          var fatigueCheckPointStressCurve = FatigueCheckPointStressCurveFactory.Create(_fatigueCheckPointHotSpotPatchGeometry.AverageElementThicknessAtHotSpot, _fatigueExtrapolateData.Dimensions);
          var resultPoints = fatigueCheckPointStressCurve.ResultPoints;
          return (fatigueCheckPointStressCurve.GetStressesAtReadOutPoints(surfaceStress), resultPoints);
        }
      }
      throw new NotImplementedException("FatigueCheckPointHotSpotStressComputer.GetStressesForExtrapolation - Unknown interpolation type = " + _fatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotInterpolationType.ToString());
    }

    public IFatigueCheckPointHotSpotPatchGeometry FatigueCheckPointHotSpotPatchGeometry { get { return _fatigueCheckPointHotSpotPatchGeometry; } }

    private readonly SesamFatigueElementCheck _elementCheck;
    private readonly SortedDictionary<int, List<ElementLevelEntry>> _elementLevels;
    /// <summary>
    /// Passed unchanged to the level stress computers together with the element levels; this class
    /// never reads it itself.
    /// </summary>
    private readonly List<int> _internalResultPointIndex;
    private readonly IFatigueExtrapolateData _fatigueExtrapolateData;
    private readonly IFatigueCheckPointHotSpotPatchGeometry _fatigueCheckPointHotSpotPatchGeometry;
    /// <summary>
    /// Null until assigned through the write-once setter.
    /// </summary>
    private SortedDictionary<int, ITransformedWeldNormalLine> _transformedWeldNormalLines;
  }
}
