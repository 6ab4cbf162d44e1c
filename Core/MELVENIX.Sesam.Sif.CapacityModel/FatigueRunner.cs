using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Implements the runner of an assessment data with respect to a fatigue capacity model.
/// </summary>
/// <typeparam name="T">Designates the fatigue check point type.</typeparam>
public partial class FatigueRunner<T> : IFatigueRunner<T>, IDisposable
    where T : IFatigueCheckPoint
{
    private IFiniteElementModel? _finiteElementModel;
    private int _diagnostic;
    private bool _isFiniteElementModelAdded;
    private T? _fatigueCheckPoint;
    /// <summary>
    /// Keyed by result point index; created only for the standard runner, and replaced by the check
    /// point's own history when the time-window Run overload is used.
    /// </summary>
    private SortedDictionary<int, List<double>> _principalStressHistory;
    private double _firstTimeStep;
    private double _lastTimeStep;
    private double _deltaTimeStep;
    private readonly bool _isStandard;

    /// <summary>
    /// Initializes a new instance of the <see cref="FatigueRunner{T}"/> class.
    /// </summary>
    /// <param name="isStandard">Designates whether the standard fatigue is chosen or not.</param>
    public FatigueRunner(bool isStandard = true)
    {
        // Zero means no error; -2 is set when Run is called before a result model has been added.
        _diagnostic = 0;
        _isFiniteElementModelAdded = false;
        _isStandard = isStandard;
        if (isStandard)
        {
            _principalStressHistory = new SortedDictionary<int, List<double>>();
        }
    }

    /// <summary>
    /// Adds a result model required for MELVENIX-RP-C203 computation.
    /// </summary>
    /// <param name="finiteElementModel">The result model including nodes, elements, and result cases.</param>
    public void AddResultModel(IFiniteElementModel finiteElementModel)
    {
        // Adding a model clears the cached stresses and the check point's run flag, so the next
        // Run recomputes instead of returning an empty result.
        ClearAll();
        _finiteElementModel = finiteElementModel;
        _isFiniteElementModelAdded = true;
    }

    /// <summary>
    /// Adds a fatigue check point.
    /// </summary>
    /// <param name="fatigueCheckPoint">Designates the fatigue check point.</param>
    public void AddFatigueCheckPoint(T fatigueCheckPoint)
    {
        // Clearing happens before the swap, so the run flag is reset on the outgoing check point,
        // not the new one.
        ClearAll();
        this._fatigueCheckPoint = fatigueCheckPoint;
    }

    /// <summary>
    /// Returns the check status.
    /// </summary>
    /// <returns> status, 0 means ok. </returns>
    public int CheckStatus()
    {
        return _diagnostic;
    }

    /// <summary>
    /// Computes the fatigue damage.
    /// </summary>
    /// <param name="fatigueRunData"> input data required for the fatigue. </param>
    /// <returns> the damage history. </returns>
    public List<(int ResultPointNumber, double[] Damage)> Run(IFatigueRunData fatigueRunData)
    {
        if (_isFiniteElementModelAdded)
        {
            // A check point that has already been run yields an empty list rather than its damage
            // again; adding a model or check point again resets this.
            if (!_fatigueCheckPoint!.HasBeenRun)
            {
                List<(int ResultPointNumber, double[] Damage)> history = RunTimeDomainFatigue(fatigueRunData);
                _fatigueCheckPoint.HasBeenRun = true;
                return history;
            }
        }
        else
        {
            _diagnostic = -2;
        }

        return new List<(int ResultPointNumber, double[] Damage)>();
    }

    /// <summary>
    /// Computes the fatigue damage for a specific time history.
    /// </summary>
    /// <param name="fatigueRunData"> input run data. </param>
    /// <param name="firstTimeStep"> the first time step. </param>
    /// <param name="lastTimeStep"> the last time step. </param>
    /// <param name="deltaTimeStep"> the time step. </param>
    /// <param name="rainflowCycleCountMethodType"> the algorithm to use for the rainflow cycle count. </param>
    /// <returns> the damage history. </returns>
    public List<(int ResultPointNumber, double[] Damage)> Run(
        IFatigueRunData fatigueRunData,
        double firstTimeStep,
        double lastTimeStep,
        double deltaTimeStep,
        int rainflowCycleCountMethodType = 0)
    {
        // Uses the check point's stored history and the caller's time window instead of reading
        // them from the finite element model.
        _principalStressHistory = _fatigueCheckPoint!.StressHistory;
        _firstTimeStep = firstTimeStep;
        _lastTimeStep = lastTimeStep;
        _deltaTimeStep = deltaTimeStep;
        return AddDamage(fatigueRunData, rainflowCycleCountMethodType);
    }

    /// <summary>
    /// Computes the damage.
    /// </summary>
    /// <param name="fatigueRunData"> The run data. </param>
    /// <param name="rainflowCycleCountAccumulator"> the accumulator of Rainflow data. </param>
    /// <param name="timeStepData"> The time step data. </param>
    /// <returns> A list with the damage. </returns>
    public List<(int ResultPointNumber, double[] Damage)> ComputeDamage(
        IFatigueRunData fatigueRunData,
        IRainflowCycleCountAccumulator rainflowCycleCountAccumulator,
        ITimeStepInformation timeStepData)
    {
        ISnCurveSpecification snCurveSpec = _fatigueCheckPoint!.GetSnCurveSpecification(
            fatigueRunData.SnCurveInstitution,
            fatigueRunData.SnCurveName);
        // Rainflow groups and result points are paired by position, so their counts must match or
        // the result point numbers would be misaligned.
        if (rainflowCycleCountAccumulator.RainflowCycleCounts.Count == _fatigueCheckPoint.ResultPointIndex!.Count)
        {
            List<(int ResultPointNumber, double[] Damage)> resultList = new List<(int ResultPointNumber, double[] Damage)>();
            int idxAcc = 0;
            foreach (List<IRainflowCycleCount> rainflowCycleCountList in rainflowCycleCountAccumulator.RainflowCycleCounts)
            {
                // Exactly one counted variable is expected per result point; any other count,
                // including zero, throws.
                if (rainflowCycleCountList.Count == 1)
                {
                    foreach (IRainflowCycleCount rainflowCycleCount in rainflowCycleCountList)
                    {
                        resultList.Add(
                            FatigueCheckPointHotSpotDamageComputerHelper.ComputeAndAddDamage(
                                snCurveSpec,
                                timeStepData,
                                rainflowCycleCount.Cycles,
                                _fatigueCheckPoint.ResultPointNumber[idxAcc],
                                fatigueRunData.ThicknessCorrectionFactor(_fatigueCheckPoint.ResultPointIndex[idxAcc])));
                    }

                    idxAcc++;
                }
                else
                {
                    throw new ApplicationException("FatigueRunner.ComputeDamage - there are more than one counted variable for a result point - only one is required.");
                }
            }

            return resultList;
        }
        else
        {
            throw new ApplicationException("FatigueRunner.ComputeDamage - rainflowCycleCountList and ResultPointIndex are not of equal count.");
        }
    }

    /// <summary>
    /// Computes the damage.
    /// </summary>
    /// <param name="fatigueRunData"> The run data. </param>
    /// <param name="rainflowCycleCountAccumulator"> the accumulator of Rainflow data. </param>
    /// <param name="timeStepData"> The time step data. </param>
    /// <returns> A list with the damage. </returns>
    public List<ElementDamageResult> ComputeDamage(
        IFatigueRunData fatigueRunData,
        IRainflowCycleCountElementAccumulator rainflowCycleCountAccumulator,
        ITimeStepInformation timeStepData)
    {
        if (rainflowCycleCountAccumulator.RainflowCycleCounts.Count == _fatigueCheckPoint!.ResultPointIndex!.Count)
        {
            ISnCurveSpecification snCurveSpec = _fatigueCheckPoint.GetSnCurveSpecification(
                fatigueRunData.SnCurveInstitution,
                fatigueRunData.SnCurveName);
            List<ElementDamageResult> resultList = new List<ElementDamageResult>();
            int idxAcc = 0;
            foreach (List<IRainflowCycleCount> rainflowCycleCountList in rainflowCycleCountAccumulator.RainflowCycleCounts)
            {
                // Up to three counted variables per point, one per principal stress; idx records
                // which one each damage belongs to.
                if (rainflowCycleCountList.Count < 4)
                {
                    int idx = 0;
                    foreach (IRainflowCycleCount rainflowCycleCount in rainflowCycleCountList)
                    {
                        int iNum = _fatigueCheckPoint.ResultPointNumber[idxAcc];
                        int iIdx = _fatigueCheckPoint.ResultPointIndex[idxAcc];
                        (int resultPointNumber, double[] damage) tpl = FatigueCheckPointHotSpotDamageComputerHelper.ComputeAndAddDamage(
                            snCurveSpec,
                            timeStepData,
                            rainflowCycleCount.Cycles,
                            iNum,
                            fatigueRunData.ThicknessCorrectionFactor(iIdx));
                        resultList.Add(new ElementDamageResult(tpl.resultPointNumber, idx, tpl.damage));
                        idx++;
                    }

                    idxAcc++;
                }
                else
                {
                    throw new ApplicationException("FatigueRunner.ComputeDamage - there are more than three counted variables for a result point - there are at most 3 principal stresses.");
                }
            }

            return resultList;
        }
        else
        {
            throw new ApplicationException("FatigueRunner.ComputeDamage - rainflowCycleCountList and ResultPointIndex are not of equal count.");
        }
    }

    private (int ResultPointNumber, double[] Damage) ComputeAndAddDamage(
        IFatigueRunData fatigueRunData,
        ISnCurveSpecification snCurveSpec,
        IRainflowCycleCount rainflowCycleCount,
        int resultPointNumber,
        int resultPointIndex,
        int lengthOfPrincipalStressHistory)
    {
        // The damage computer is given the history length times the time step as its duration, and
        // the result is then scaled by the inclusive window length. For example, 100 steps of 0.1
        // give 10.0, while a window from 0 to 9.9 gives 10.0.
        double damage = FatigueDamageComputerFactory.Create(
            snCurveSpec,
            lengthOfPrincipalStressHistory * _deltaTimeStep,
            fatigueRunData.ThicknessCorrectionFactor(resultPointIndex)).FatigueDamage(rainflowCycleCount.Cycles);
        return (resultPointNumber,
            [
                damage * (_lastTimeStep - _firstTimeStep + _deltaTimeStep),
                rainflowCycleCount.NumberOfCycles
            ]);
    }

    /// <summary>
    /// Closes the runner.
    /// </summary>
    public void Close()
    {
    }

    /// <summary>
    /// Disposes the runner.
    /// </summary>
    public void Dispose()
    {
        this.Close();
    }

    private void ClearAll()
    {
        _diagnostic = 0;
        if (_isStandard)
        {
            // Only the standard runner allocates this dictionary, so resetting it is limited to
            // that case.
            _principalStressHistory = new SortedDictionary<int, List<double>>();
        }

        if (_fatigueCheckPoint != null)
        {
            _fatigueCheckPoint.HasBeenRun = false;
        }
    }

    private List<(int ResultPointNumber, double[] Damage)> RunTimeDomainFatigue(IFatigueRunData fatigueRunData)
    {
        // The caller has already checked the run flag, so the history is always recomputed here.
        if (!_fatigueCheckPoint!.HasBeenRun)
        {
            ComputePrincipalStressHistory();
        }

        return AddDamage(fatigueRunData);
    }

    private List<(int ResultPointNumber, double[] Damage)> AddDamage(
        IFatigueRunData fatigueRunData,
        int rainFlowCycleCountMethodType = 0)
    {
        ISnCurveSpecification snCurveSpec = _fatigueCheckPoint!.GetSnCurveSpecification(
            fatigueRunData.SnCurveInstitution,
            fatigueRunData.SnCurveName);

        List<(int ResultPointNumber, double[] Damage)> resultList = new List<(int ResultPointNumber, double[] Damage)>();
        int idxAcc = 0;
        foreach (int idx in _fatigueCheckPoint.ResultPointIndex!)
        {
            // Result point indices without a stress history are skipped, and the number cursor
            // still advances for them, so numbers stay paired with their indices.
            int iNum = _fatigueCheckPoint.ResultPointNumber[idxAcc++];
            if (_principalStressHistory.TryGetValue(idx, out var principalStressHistory))
            {
                IRainflowCycleCount rainflowCycleCount = RainflowCycleCountFactory.Create(
                    principalStressHistory,
                    rainFlowCycleCountMethodType,
                    false,
                    ResidualStrategy.HalfCycleWithAverageStress);

                resultList.Add(ComputeAndAddDamage(
                    fatigueRunData,
                    snCurveSpec,
                    rainflowCycleCount,
                    iNum,
                    idx,
                    principalStressHistory.Count));
            }
        }

        return resultList;
    }

    private void NextTimeStep(int idx, int resultCaseId)
    {
        IFiniteElementResultCase resultCase = _finiteElementModel!.GetFiniteElementResultCase(resultCaseId);
        // Only time domain result cases carry meaningful time instants; other cases stop the run.
        if (resultCase.IsTimeDomainAnalysis == false)
        {
            throw new ApplicationException("FatigueRunner.RunTimeDomainFatigue.ComputePrincipalStressHistory - Not time domain result data.");
        }

        if (idx == 0)
        {
            _firstTimeStep = resultCase.TimeInstant;
        }
        else if (idx == 1)
        {
            // The second instant fixes the initial step; later steps can only shrink it. For
            // example, times 0, 0.5, 0.8 give a step of 0.3.
            _deltaTimeStep = resultCase.TimeInstant - _firstTimeStep;
        }
        else
        {
            _deltaTimeStep = Math.Min(_deltaTimeStep, resultCase.TimeInstant - _lastTimeStep);
        }

        // Updated last so the step size above can still use the previous instant.
        _lastTimeStep = resultCase.TimeInstant;
    }
}
