using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.Sif.FiniteElement.Model;
using UnitAdapter = MELVENIX.Sesam.SifApi.CapacityModel.IUnitAdapter;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  /// <summary>
  /// Represents a fatigue check point associated with a joint between members.
  /// </summary>
  public class FatigueCheckPointJoint : FatigueCheckPoint, IFatigueCheckPointJoint
  {
    private readonly List<IFiniteElementBeamEndResult> _beamEndResults;
    private readonly SortedDictionary<int, IFiniteElementBeamEnd> _listBeamEndArea;

    public FatigueCheckPointJoint(int nodeNumber, List<int> connectedElements, ISnCurveLibrary snCurveLibrary, UnitAdapter unitAdapter)
      : base(nodeNumber, SesamFatigueCheckPointType.JOINT_FORCE, snCurveLibrary, unitAdapter)
    {
      HasBeenRun = false;
      ConnectedElements = connectedElements;
      _beamEndResults = new List<IFiniteElementBeamEndResult>();
      _listBeamEndArea = new SortedDictionary<int, IFiniteElementBeamEnd>();
    }
    /// <inheritdoc />
    public List<int> ConnectedElements { get; }
    /// <inheritdoc />
    public override List<int> ResultPointIndex => ConnectedElements;
    /// <inheritdoc />
    public override List<int> ResultPointNumber => ConnectedElements;
    /// <inheritdoc />
    /// <exception cref="NotSupportedException">Thrown because this property is not supported for joint check points.</exception>
    public override IFiniteElementResult Result
    {
      get => throw new NotSupportedException("Result property is not supported for joint check points.");
      set => throw new NotSupportedException("Result property is not supported for joint check points.");
    }
    /// <inheritdoc />
    /// <exception cref="NotSupportedException">Thrown because this method is not supported for joint check points.</exception>
    public override void SetResultData(IFiniteElementResultCase finiteElementResultCase, IFiniteElementResult finiteElementResult)
    {
      throw new NotSupportedException("SetResultData(IFiniteElementResultCase, IFiniteElementResult) is not supported for joint check points.");
    }
    /// <inheritdoc />
    /// <exception cref="NotSupportedException">Thrown because this method is not supported for joint check points.</exception>
    public override List<HotSpotResult> GetResultDataForHotSpot(IFiniteElementResultCase finiteElementResultCase, IFiniteElementResult finiteElementResult, EngineeringAdaptions engineeringAdaptions = EngineeringAdaptions.None)
    {
      throw new NotSupportedException("GetResultDataForHotSpot is not supported for joint check points.");
    }
    /// <inheritdoc />
    /// <exception cref="NotSupportedException">Thrown because this method is not supported for joint check points.</exception>
    public override IElementStressResultSpecification FiniteElementResultSpecification()
    {
      throw new NotSupportedException("FiniteElementResultSpecification is not supported for joint check points.");
    }
    /// <inheritdoc />
    /// <exception cref="NotSupportedException">Thrown because this method is not supported for joint check points.</exception>
    public override void SetResultAdapter(IElementStressResultSpecification finiteElementResultSpecification)
    {
      throw new NotSupportedException("SetResultAdapter is not supported for joint check points.");
    }
    /// <inheritdoc />
    /// <exception cref="NotSupportedException">Thrown because this method is not supported for joint check points.</exception>
    public override void SetResultAdapter(ISesamCoreElementStressComputer sesamCoreElementStressComputer, (List<IResultPointLayer> Closed, List<IResultPointLayer> Open) standardResultPoints)
    {
      throw new NotSupportedException("SetResultAdapter is not supported for joint check points.");
    }
    /// <inheritdoc />
    public override void SetResultData(int resultCaseId, IFiniteElementModel finiteElementModel)
    {
      // Results from an earlier result case are cleared first, so only the current case is kept.
      // Connected elements with no entry in the beam end area map are skipped without error.
      _beamEndResults.Clear();
      foreach (var item in ConnectedElements)
      {
        if (_listBeamEndArea.TryGetValue(item, out var beamEnd))
        {
          var finiteElementForce = finiteElementModel.GetFiniteElementForce(item, resultCaseId);
          var beamEndResult = FiniteElementBeamEndResultFactory.Create(beamEnd, finiteElementForce);
          _beamEndResults.Add(beamEndResult);
        }
      }
    }

    /// <summary>
    /// Appends one axial stress per beam end result to the history keyed by element number,
    /// creating the list on first use. Calling this once per time step builds a history in call
    /// order, while the time step arguments themselves are not used.
    /// </summary>
    public override void ComputePrincipalStress(int timeStepId, double timeStep, SortedDictionary<int, List<double>> principalStressHistory)
    {
      foreach (var item in _beamEndResults)
      {
        if (principalStressHistory.TryGetValue(item.ElementNumber, out var stressHistory) == false)
        {
          stressHistory = new List<double>();
          principalStressHistory.Add(item.ElementNumber, stressHistory);
        }
        stressHistory.Add(item.AxialStress);
      }
    }
  }
}
